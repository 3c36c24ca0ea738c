/*
 * Wraps one effect GameObject shown during a scenario. Its world position comes either from its
 * own coordinates, handled differently for character and terrain effect types, or from a followed
 * CharaData; an offset is added on top in both cases. Layer and direction can likewise be set
 * directly or copied from a followed character. SetFollowTargetChara attaches all three follows at
 * once, while SetPos, SetLayer and SetDir each detach only their own. Hiding can fade the object
 * out through iTween, and showing it again restores full alpha.
 */
using UnityEngine;

namespace Wizard.ScenarioData
{
    public class PrefabData
	{
		private readonly ScenarioUI _scenarioUI;
		private readonly GameObject _gameObj;
	    /// <summary>
	    /// Includes renderers on inactive children.
	    /// </summary>
	    private readonly ParticleSystemRenderer[] _rendererList;

		private ScenarioFormat.PREFAB_TYPE _type = ScenarioFormat.PREFAB_TYPE.MAX;
	    private float _fadeoutTime;
		private float _scale = 1f;
		private float _posX;
		private float _posY;
		private float _posZ;
		private float _posOffsetX;
		private float _posOffsetY;
		private float _posOffsetZ;
		private ScenarioFormat.DIR _dir;
	    /// <summary>
	    /// Set when a fade-out starts, so the next SetActive(true) knows to restore alpha.
	    /// </summary>
	    private bool _isDidFadeout;

		public ScenarioFormat.CHARA_LAYER Layer
		{
		    get; private set;
		}
	    public CharaData PosFollowTargetChara
	    {
	        get; private set;
	    }
	    public CharaData LayerFollowTargetChara
	    {
	        get; private set;
	    }
	    public CharaData DirFollowTargetChara
	    {
	        get; private set;
	    }
		
	    public PrefabData( ScenarioUI scenarioUI, string id, GameObject gameObj, ScenarioFormat.PREFAB_TYPE type, float fadeoutTime )
	    {
			_scenarioUI = scenarioUI;
			_gameObj = gameObj;
			_type = type;
		    _fadeoutTime = fadeoutTime;
			// 常に等倍表示
		    var scale = UIManager.GetInstance().UIManagerRoot.transform.localScale;
		    // The inverse of the UI root's scale, e.g. a root scale of 0.5 gives a local scale of
		    // 2, which SetScale later multiplies.
		    _gameObj.transform.localScale = new Vector3( 1f / scale.x, 1f / scale.y, 1f / scale.z );

			_gameObj.SetActive( false );

		    if( type == ScenarioFormat.PREFAB_TYPE.キャラエフェクト ) {
			    // Only character effects fill _rendererList; for other types it stays null and
			    // SetLayerCommon only records the layer.
			    _rendererList = _gameObj.GetComponentsInChildren< ParticleSystemRenderer >( true );
		    }

			SetPos( 0f, 0f, 0f, true );
			Layer = ScenarioFormat.CHARA_LAYER.中間;
	    }

	    public void SetActive( bool active )
		{
		    if( active ) {
                _gameObj.SetActive( true );
                if( _isDidFadeout ) {
                    // A zero-time FadeTo snaps alpha back to 1 after an earlier fade-out.
                    iTween.FadeTo( _gameObj, 1f, 0f );
                    _isDidFadeout = false;
                }
		    }
		    else {
		        if( _fadeoutTime > 0f ) {
                    if( _gameObj.GetComponent< TweenColor >() == null ) {
                        _gameObj.AddComponent< TweenColor >();
                    }
                    // When the fade ends, iTween sends OnEndFadeoutPrefab to the scenario UI root
                    // with this GameObject as the argument. This method leaves the object active.
                    iTween.FadeTo( _gameObj, iTween.Hash( "alpha", 0f,
                            "time", _fadeoutTime,
                            "oncomplete", "OnEndFadeoutPrefab",
                            "oncompleteparams", _gameObj,
                            "oncompletetarget", _scenarioUI.GetRootObj() ) );
                    _isDidFadeout = true;
		        }
		        else {
                    // With no fade-out time, the object is hidden at once.
                    _gameObj.SetActive( false );
		        }
		    }
		}
		public void SetVisibility( bool isOn )
	    {
            if( _gameObj.GetComponent< TweenColor >() == null ) {
                _gameObj.AddComponent< TweenColor >();
            }
		    // Changes alpha instantly without touching the active state.
		    iTween.FadeTo( _gameObj, isOn ? 1f : 0f, 0f );
	    }

	    public void SetPos( float? x, float? y, float? z, bool isForce = false )
		{
			// Any SetPos call detaches position following, even SetPos(null, null, null), which
			// then leaves the object where it is.
			PosFollowTargetChara = null;

		    bool isChange = false;
		    // With isForce, each argument must be non-null, since .Value is read whenever isForce
		    // holds.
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
	    public void UpdatePos()
		{
		    // Types other than the two handled here start from the origin, so only the offset
		    // places them.
		    var pos = Vector3.zero;
		    if( PosFollowTargetChara == null ) {
                if( _type == ScenarioFormat.PREFAB_TYPE.キャラエフェクト ) {
                    pos = _scenarioUI.ConvAbsolutePos( _posX, _posY, _posZ );
                    pos.z *= UIManager.GetInstance().UIManagerRoot.transform.localScale.z;
                }
                else if( _type == ScenarioFormat.PREFAB_TYPE.地形エフェクト ) {
                    pos.x = _posX;
                    pos.y = _posY + -0.0625f;
                    pos.z = _posZ;
                }
		    }
		    else {
		        // When following, the character's current world position replaces the object's own
		        // coordinates; the offset below still applies.
		        pos = PosFollowTargetChara.GetPos();
		    }

	        pos.x += _posOffsetX;
	        pos.y += _posOffsetY;
	        pos.z += _posOffsetZ;
			// Applied in the same frame, unlike CharaData.UpdatePos, which waits a frame.
			_gameObj.transform.position = pos;
		}

	    public void SetDir( ScenarioFormat.DIR dir )
		{
			DirFollowTargetChara = null;
		    SetDirCommon( dir );
		}
        private void SetDirCommon( ScenarioFormat.DIR dir )
        {
		    if( _dir == dir ) {
			    return;
		    }
		    _dir = dir;
			var t = _gameObj.transform;
	        Vector3 rot = Vector3.zero;
	        // 通常 gives a Y rotation of 0 and 左右反転 gives 180. X and Z rotation are reset to 0, and
	        // any other DIR value also gives 0.
	        if( dir == ScenarioFormat.DIR.通常 ) {
	            rot.y = 0f;
	        }
	        else if( dir == ScenarioFormat.DIR.左右反転 ) {
	            rot.y = 180f;
	        }
		    t.localRotation = Quaternion.Euler( rot );
        }
	    public void SetScale( float scale )
		{
		    if( _scale == scale ) {
			    return;
		    }
		    float newScale = scale;
			var t = _gameObj.transform;
		    Vector3 temp = t.localScale;
		    // Relative like CharaData.SetScale: x and y are multiplied by new/old, e.g. local x 2
		    // with _scale 1 becomes 3 after SetScale(1.5).
		    scale /= _scale;
		    temp.x *= scale;
		    temp.y *= scale;
		    t.localScale = temp;
		    _scale = newScale;
		}
	    public void SetFollowTargetChara( CharaData chara )
	    {
	        // Passing null detaches all three follows without moving the object. Passing a
	        // character snaps position, layer and direction to it at once.
	        PosFollowTargetChara = LayerFollowTargetChara = DirFollowTargetChara = chara;
	        if( chara != null ) {
		        UpdatePos();
		        UpdateLayerFollow();
		        UpdateDirFollow();
	        }
	    }
        
	    public void SetLayer( ScenarioFormat.CHARA_LAYER layer )
	    {
	        LayerFollowTargetChara = null;
			SetLayerCommon( layer );
	    }
	    private void SetLayerCommon( ScenarioFormat.CHARA_LAYER layer )
	    {
		    if( Layer == layer ) {
			    return;
		    }
			
		    Layer = layer;
	        string sortingLayerName = ScenarioFormat.GetCharaSortingLayerName( Layer );
	        for( int i = 0; _rendererList != null && i < _rendererList.Length; i++ ) {
	            _rendererList[ i ].sortingLayerName = sortingLayerName;
	        }
	    }
	    public void UpdateLayerFollow()
	    {
	        // Requires a layer follow target; after SetLayer has detached it, this call has no
	        // target to read.
	        SetLayerCommon( LayerFollowTargetChara.Layer );
	    }
	    public void UpdateDirFollow()
	    {
	        // Copies the followed character's direction, mapping anything not normal to 左右反転.
	        SetDirCommon( DirFollowTargetChara.IsDirNormal() ? ScenarioFormat.DIR.通常 : ScenarioFormat.DIR.左右反転 );
	    }
	}
}
