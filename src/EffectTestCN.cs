/*
 * Shows each effect prefab found under two asset folders, one at a time for about three seconds
 * each, under a parent object. Start scans the folders on disk and stores each prefab's path
 * relative to its root, without extension. Update waits, destroys the previous effect, loads the
 * next name through Resources from either folder and places it at the parent's local origin, then
 * stops when the list is used up.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class EffectTestCN : MonoBehaviour 
{

		public GameObject parent;
		List<string> effecNameList;
		GameObject tempEff;
		int count = 0;
		float timeCount = 0;
		bool finish = false;


	void Start ()
	{

		effecNameList = new List<string> ();
		string root1 = Application.dataPath + "/_WizardResources/Resources/Effect/Effects";
		string root2 = Application.dataPath + "/_WizardResources/Resources/Work/Effect/Effects";
		string[] files1 = Directory.GetFiles(root1, "*.prefab", SearchOption.AllDirectories);
		string[] files2 = Directory.GetFiles(root2  ,"*.prefab",SearchOption.AllDirectories);

		for(int i = 0; i < files1.Length; i++){

			effecNameList.Add( RelativeName(root1, files1[i]) );  
		}
		for(int i = 0; i < files2.Length; i++){
			effecNameList.Add( RelativeName(root2, files2[i]) );  
		}
	}

	private static string RelativeName(string root, string file)
	{
		// Example: "<root>\Fire\Hit.prefab" becomes "Fire/Hit". Backslashes are turned into
		// slashes so the name can be joined onto a Resources path.
		string rel = file.Substring(root.Length).Replace('\\', '/').TrimStart('/');
		return rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
	}
	
	void Update ()
	{
		if(finish)
			return;

			if(count < effecNameList.Count){

				// The wait comes before each spawn, including the first, and the timer resets only
				// after an effect is created.
				if(timeCount < 3.0f) {
					timeCount += Time.deltaTime; return;
				}else{

					if(tempEff != null)
						GameObject.Destroy(tempEff);
					timeCount = 0;


					string effName = effecNameList[count];
					// The name is tried under the first folder first, and only on failure under
					// the Work folder.
					var loadObj = Resources.Load("Effect/Effects/" + effName) as GameObject;
					if(loadObj == null)
					{
						loadObj =  Resources.Load("Work/Effect/Effects/" + effName) as GameObject;
					}

					tempEff = Instantiate(loadObj) as GameObject;

					Transform t = tempEff.transform;
					t.parent = parent.transform;
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity ;
					t.localScale = Vector3.one;
				// Only the root object takes the parent's layer; its children keep their own.
				tempEff.layer = parent.layer;
					count++;
				}
			}else{finish = true; }	
	}
}
