/*
 * Animates a light object in two ways at once. A ping-pong value tween drives the shininess of the
 * renderer's own material between 0.3 and 0.5. Two ping-pong move tweens drift its position around
 * the point where it started.
 */
using UnityEngine;

public class Field_CircleTreeLight : MonoBehaviour {
public Renderer rend;
public float fMove;
Vector3 vecPos;
iTween itw;
	void Start () 
	{
		// The position is captured before any tween starts, so both move tweens offset from the
		// original position; e.g. fMove 2 at (10,5) gives from (8,3) and to (12,7).
		vecPos	=gameObject.transform.position;
		rend = GetComponent<Renderer>();
		iTween.ValueTo(gameObject, iTween.Hash(
		    "from", 0.3f,
		    "to", 0.5f,
		    "time", 1,
		    "easetype", iTween.EaseType.easeOutSine,
		    "looptype", iTween.LoopType.pingPong,
		    "onupdate", "getFloatUpdate",
		    "oncomplete", "CompleteHandler"
		    ));
		// This is read right after ValueTo and before the move tweens exist, so the only iTween
		// component found is the shininess tween.
		itw = (iTween)gameObject.GetComponent(typeof(iTween));
		iTween.MoveFrom(gameObject,iTween.Hash (
		    "x" ,vecPos.x-fMove,
		    "y" , vecPos.y-fMove,
		    "time" , 4,
		    "easetype", iTween.EaseType.easeOutSine,
		    "looptype",iTween.LoopType.pingPong
		    ));
		iTween.MoveTo(gameObject,iTween.Hash (
		    "x" ,vecPos.x+fMove,
		    "y" , vecPos.y+fMove,
		    "time" , 5,
		    "easetype", iTween.EaseType.easeOutSine,
		    "looptype",iTween.LoopType.pingPong
		    ));
	}
	/// <summary>
	/// When iTween calls this oncomplete handler, it gives the stored shininess tween a random
	/// duration between 1 and 10 seconds.
	/// </summary>
	void CompleteHandler()
	{
		itw.time = Random.Range(1f, 10f);
	}
	void getFloatUpdate(float value)
	{
		// material returns the renderer's own instance, so the shininess change doesn't reach
		// other objects sharing the material.
		rend.material.SetFloat("_Shininess", value);
	}

}
