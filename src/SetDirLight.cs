/*
 * Steers a directional light object. When a target is set, Update aims the light at it and
 * FixedUpdate does nothing. Otherwise FixedUpdate accumulates Euler angles in vecRot and applies
 * them as the light's local rotation each step.
 */
using UnityEngine;
public class SetDirLight : MonoBehaviour {
public int		iCount;
public GameObject	golightDir;
public GameObject	goTargetlightDir;
public int		iMode;
public Vector3			fDir=new Vector3(0,0,0);
public Vector3			vecRot=new Vector3(0,0,0);
public Vector3			vecRotSpeed=new Vector3(0,0,0);
public Vector3			vecLimitRotS=new Vector3(0,0,0);
public Vector3			vecLimitRotE=new Vector3(0,0,0);
ShaderLevelMgr	sShaderLevelManager;
	void 	Start ()
	{
		try
		{
			// Any failure here, such as a missing _ShaderLevelMgr object, is swallowed by the
			// empty catch and leaves sShaderLevelManager null.
			sShaderLevelManager=GameObject.Find("_ShaderLevelMgr").GetComponent<ShaderLevelMgr>();
			if(sShaderLevelManager!=null)
			{
				sShaderLevelManager.StartScene(false);
			}
		}
		catch {}
	}
	
	void	Update ()
	{
		if(goTargetlightDir!=null)
		{
			golightDir.transform.rotation	= Quaternion.LookRotation(goTargetlightDir.transform.position-golightDir.transform.position);
			return;
		}
	}
	void	FixedUpdate()
	{
		if(goTargetlightDir!=null)
		{
			return;
		}
		switch(iMode)
		{
			// Mode 0 turns x and y by vecRotSpeed every fixed step, with no limit.
			case 0:
			vecRot.x	+= vecRotSpeed.x;
			vecRot.y	+= vecRotSpeed.y;
			break;
			case 1:
			if(sShaderLevelManager.bStartScene==true)
			{
				// After iCount fixed steps, the speeds and end limit are forced to 0.2 and
				// (50,160,0); e.g. x then takes 250 steps to go from 0 to 50.
				if(iCount<=0)
				{
					vecRotSpeed.x	= 0.2f;
					vecRotSpeed.y	= 0.2f;
					vecLimitRotE	= new Vector3(50,160,0);
				}
				else iCount--;
		       		
				// fDir 0 means rising toward vecLimitRotE and 1 means falling toward vecLimitRotS;
				// clamping at either limit flips the direction.
				if(fDir.x==0)
				{
					vecRot.x	+= vecRotSpeed.x;
					if(vecRot.x>=vecLimitRotE.x){fDir.x=1;vecRot.x=vecLimitRotE.x;}
				}else
				{
					vecRot.x	-= vecRotSpeed.y;
					if(vecRot.x<=vecLimitRotS.x){fDir.x=0;vecRot.x=vecLimitRotS.x;}
				}
				if(fDir.y==0)
				{
					vecRot.y	+= vecRotSpeed.y;
					if(vecRot.y>=vecLimitRotE.y){fDir.y=1;vecRot.y=vecLimitRotE.y;}
				}else
				{
					vecRot.y	-= vecRotSpeed.y;
					if(vecRot.y<=vecLimitRotS.y){fDir.y=0;vecRot.y=vecLimitRotS.y;}
				}
			}
			break;
		}
		// Applied on every fixed step, including in other modes, where vecRot stays unchanged.
		golightDir.transform.localRotation = Quaternion.Euler(vecRot);
	}
}
