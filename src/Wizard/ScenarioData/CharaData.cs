/*
 * Wraps one scenario character: a GameObject whose children hold a Spine SkeletonMecanim and an
 * Animator. Position is kept in scenario coordinates plus a separate offset; it is converted
 * through ScenarioUI.ConvAbsolutePos and applied one frame later by a coroutine running on
 * UIManager. Face changes pick a Spine skin and drive the animator's SPEAK flag. Layer, direction
 * and scale changes update the renderer or transform directly. The three callbacks report
 * position, layer and direction changes to whoever set them, and ClearCallback drops them all.
 */
using System.Collections;
using UnityEngine;
using Cute;
using Spine.Unity;

namespace Wizard.ScenarioData
{
    public class CharaData
    {
	    /// <summary>
	    /// Face names mark the silent and speaking variants with these suffixes, which SetSpeakFace
	    /// swaps.
	    /// </summary>
	    private const string NOT_SPEAK_FACE_KEYWORD = "_01";
	    private const string SPEAK_FACE_KEYWORD = "_02";
	    private const string SPEAK_BOOL_KEYWORD = "SPEAK";
	    private const string NONE_MOTION_NAME = "NONE";

		private readonly ScenarioUI _scenarioUI;
		private readonly GameObject _gameObj;

		private float _scale = 1f;
		private float _posX;
		private float _posY;
		private float _posZ;
		private float _posOffsetX;
		private float _posOffsetY;
		private float _posOffsetZ;
		private bool _isSetStillPosOffset;
		private ScenarioFormat.DIR _dir;
		private SkeletonMecanim _skeletonMecanim;
		private Animator _animator;
		private MeshRenderer _meshRenderer;

		public ScenarioFormat.CHARA_LAYER Layer
		{
		    get; private set;
		}

		public string Face
		{
		    get; private set;
		}
	    public bool IsSpeakFace
	    {
	        get; private set;
	    }
	    public string Group
		{
		    get; private set;
		}

	    public System.Action< CharaData > OnChangePosCallback
	    {
	        get; set;
	    }
	    public System.Action< CharaData > OnChangeLayerCallback
	    {
	        get; set;
	    }
	    public System.Action< CharaData > OnChangeDirCallback
	    {
	        get; set;
	    }

	    public CharaData( ScenarioUI scenarioUI, string id, GameObject gameObj, string group )
	    {
			_scenarioUI = scenarioUI;
			_gameObj = gameObj;
			Group = group;
			
			var t = _gameObj.transform;
            _skeletonMecanim = t.GetComponentInChildren< SkeletonMecanim >();
            _animator = t.GetComponentInChildren< Animator >();
		    _meshRenderer = _skeletonMecanim.gameObject.GetComponent< MeshRenderer >();
			// The NONE trigger is set once here; SetMotion sets later triggers by name.
			_animator.SetTrigger( NONE_MOTION_NAME );

			// Forcing all three axes makes UpdatePos run even though the stored values already
			// equal zero.
			SetPos( 0f, 0f, 0f, true );
			Layer = ScenarioFormat.CHARA_LAYER.中間;
	    }

	    public void SetActive( bool active )
		{
		    _gameObj.SetActive( active );
		}

	    public void SetPos( float? x, float? y, float? z, bool isForce = false )
		{
		    bool isChange = false;
		    // This reads as isForce || (x != null && changed). With isForce, every argument must
		    // be non-null because .Value is read unconditionally.
		    if( isForce || x != null && _posX != x.Value ) {
		        _posX = x.Value;
			    isChange = true;
		    }
		    if( isForce || y != null && _posY != y.Value ) {
		        _posY = y.Value;
			    isChange = true;
		    }
		    if( isForce || z != null && _posZ != z.Value ) {
		        _posZ = z.Value;
			    isChange = true;
		    }
		    if( isChange ) {
				UpdatePos();
		    }
		}
	    public void SetPosOffset( float? offsetX, float? offsetY, float? offsetZ )
		{
		    bool isChange = false;
		    if( offsetX != null && _posOffsetX != offsetX.Value ) {
		        _posOffsetX = offsetX.Value;
			    isChange = true;
		    }
		    if( offsetY != null && _posOffsetY != offsetY.Value ) {
		        _posOffsetY = offsetY.Value;
			    isChange = true;
		    }
		    if( offsetZ != null && _posOffsetZ != offsetZ.Value ) {
		        _posOffsetZ = offsetZ.Value;
			    isChange = true;
		    }
		    if( isChange ) {
				UpdatePos();
		    }
		}
		public void SetPosOffsetForStill()
		{
		    if( _isSetStillPosOffset ) {
			    return;
		    }
		    _isSetStillPosOffset = true;
		    // Runs once per instance: the Y offset becomes the negative of the first child's world
		    // Y, and X and Z offsets are set to 0. For example, a child at y=1.2 gives an offset
		    // of -1.2.
		    SetPosOffset( 0f, -_gameObj.transform.GetChild( 0 ).position.y, 0f );
		}
	    public void UpdatePos()
		{
			// Each call starts its own coroutine that reads the fields when it resumes, so several
			// calls in one frame all apply the latest values.
			UIManager.GetInstance().StartCoroutine( DelayUpdatePos() );
		}
	    private IEnumerator DelayUpdatePos()
		{
			// SkeletonMecanimの位置変更は後フレームで行う(回転方向にゆれるのを防ぐ)
            yield return null;

	        var pos = _scenarioUI.ConvAbsolutePos( _posX, _posY, _posZ );
	        pos.x += _posOffsetX;
	        pos.y += _posOffsetY;
	        pos.z += _posOffsetZ;
			_gameObj.transform.position = pos;
			
		    // Listeners run after the transform has moved, so GetPos already returns the new world
		    // position.
		    OnChangePosCallback.Call( this );
		}

	    public void SetLayer( ScenarioFormat.CHARA_LAYER layer )
		{
		    if( Layer == layer ) {
			    return;
		    }
			
		    Layer = layer;
			_meshRenderer.sortingLayerName = ScenarioFormat.GetCharaSortingLayerName( Layer );
            OnChangeLayerCallback.Call( this );
		}
	    public void SetDir( ScenarioFormat.DIR dir )
		{
		    if( _dir == dir ) {
			    return;
		    }
		    _dir = dir;
			var t = _gameObj.transform;
		    Vector3 temp = t.localScale;
		    // Every accepted change negates localScale.x, so leaving a direction and returning to
		    // it restores the original sign.
		    temp.x *= -1;
		    t.localScale = temp;
			OnChangeDirCallback.Call( this );
		}
	    public void SetScale( float scale )
		{
		    if( _scale == scale ) {
			    return;
		    }
		    float newScale = scale;
			var t = _gameObj.transform;
		    Vector3 temp = t.localScale;
		    // Scaling is relative: x and y are multiplied by new/old. For example, x=2 at _scale 1
		    // becomes 3 after SetScale(1.5), then 1 after SetScale(0.5). z is left alone.
		    scale /= _scale;
		    temp.x *= scale;
		    temp.y *= scale;
		    t.localScale = temp;
		    _scale = newScale;
		}
	    
	    public Vector3 GetPos()
	    {
		    return _gameObj.transform.position;
	    }

	    public bool IsDirNormal()
	    {
		    return _dir == ScenarioFormat.DIR.通常;
	    }

	    public void SetFace(string face)
	    {
	        Face = face;
	        // A face counts as speaking when its name contains _02 anywhere.
	        IsSpeakFace = face.Contains( SPEAK_FACE_KEYWORD );
	        _animator.SetBool( SPEAK_BOOL_KEYWORD, IsSpeakFace );
				        
	        // The skin name is the first three characters, so face names need at least three.
	        // Resetting slots to setup pose afterwards makes them show the new skin's attachments.
	        _skeletonMecanim.skeleton.SetSkin(ConvertSpineFaceKey(Face));
	        _skeletonMecanim.skeleton.SetSlotsToSetupPose();
	    }
		private string ConvertSpineFaceKey( string face )
		{
		    return face.Substring( 0, 3 );
		}

	    public void SetSpeakFace( bool isSpeakFace )
	    {
	        if( IsSpeakFace == isSpeakFace ) {
	            return;
	        }
	        // Swaps _01 and _02 in the current face, e.g. abc_01 becomes abc_02. A face with
	        // neither suffix stays unchanged.
	        SetFace( isSpeakFace ? Face.Replace( NOT_SPEAK_FACE_KEYWORD, SPEAK_FACE_KEYWORD ) : Face.Replace( SPEAK_FACE_KEYWORD, NOT_SPEAK_FACE_KEYWORD ) );
	    }
		public void SetMotion( string motion )
		{
		    _animator.SetTrigger( motion );
		}

	    public void ClearCallback()
	    {
	        OnChangePosCallback = null;
	        OnChangeLayerCallback = null;
	        OnChangeDirCallback = null;
	    }
    }
}
