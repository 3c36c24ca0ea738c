/*
 * Loads a 2D effect prefab, instantiates it under the effect container and passes it to a caller's
 * callback. The steps run in order: wait for the resource, then an instant step that instantiates
 * the prefab, initialises an Effect on it and starts the UI shader swap, then a wait that ends
 * only when that swap calls back. WaitLoadEffectAndSetSeVfx wraps the callback to attach a sound
 * cue. PlayEffectVfx shows an already loaded object and ends right away. The effect's lifetime is
 * then followed separately through UpdateEffect and IsEffectEnd.
 */
using System;
using Wizard.Battle.View.Vfx.Summon;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 指定したパスのEffectPrefabのロードが終わるまで待つ演出 
    /// </summary>
    public class WaitLoadEffectVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// Progress marker from 0 to 6. It stays at 2 after construction and advances to 6 inside
        /// the instant step, just before the callback runs.
        /// </summary>
        public int NowStep { get; private set; }

        public string FileName { get; private set; }

        public WaitLoadEffectVfx(string fileName, Action<GameObject> setEffectObject)
        {
            NowStep = 0;
            FileName = fileName;

            //리커버리중 이펙트 만듬 연출짤리기 
            if (BattleManagerBase.GetIns().IsRecovery || fileName == string.Empty) return;

            WaitCallbackVfx waitCallbackVfx = new WaitCallbackVfx();

            NowStep = 1;
            // The false form of the path is what the load wait uses. The instant step later
            // resolves the true form to load the object.
            var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false);
            NowStep = 2;

            //에셋을 찾아서 Load
            Register(new WaitLoadResourceVfx(path));
            Register(InstantVfx.Create(() =>
            {
                NowStep = 3;
                var fullPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.Effect2D, true);
                var effectObject = UnityEngine.Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(fullPath, true));
                NowStep = 4;

                effectObject.transform.parent = GameMgr.GetIns().GetEffectMgr().EffectContainer.transform;

                // UI의 경우 Effect 클래스를 통하지 않으면 Init 되지 않기 때문에 코루틴이 끝나지 않는다.
                effectObject.AddComponent<Effect>().Init(EffectMgr.EffectType.NONE, effectObject != null, "0");

                NowStep = 5;
                //간접 참조 오브젝트도 포함하여 이펙트의 UI 쉐이더를 변경함

                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(
                    new System.Collections.Generic.List<GameObject>() { effectObject },
                    () =>
                {
                    // waitCallbackVfx ends only when the shader swap calls back, so the next step
                    // waits on that.
                    waitCallbackVfx.Callback();
                });
                NowStep = 6;

                // The caller receives the object in the same step, after the shader swap has been
                // requested.
                setEffectObject(effectObject);
            }));

            Register(waitCallbackVfx);
        }
    }

    /// <summary>
    /// Effect Prefab을 로드하고 SE를 설정할 때까지 대기하는 연출
    /// </summary>
    public class WaitLoadEffectAndSetSeVfx : WaitLoadEffectVfx
    {
        /// <summary>
        /// In recovery the base registers no steps, and this callback also returns without
        /// forwarding. Otherwise a non-empty criSeName becomes a CriAtomSource cue on the object
        /// before the object is passed on through Cute.EventExtension.Call.
        /// </summary>
        public WaitLoadEffectAndSetSeVfx(string fileName, string criSeName, Action<GameObject> setEffectObject) : base(fileName,
            (GameObject effectObject) =>
            {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            if (effectObject != null)
                {
                    if (!string.IsNullOrEmpty(criSeName))
                        effectObject.AddComponent<CriAtomSource>().cueName = criSeName;
                }

                Cute.EventExtension.Call(setEffectObject, effectObject);
            })
        {
        }
    }

    /// <summary>
    /// Effect을 재생시킴
    /// </summary>
    public class PlayEffectVfx : VfxBase, IEffectVfx
    {
        /// <summary>
        /// Tracks the effect's own lifetime, separate from IsEnd, which turns true as soon as Play
        /// starts the effect.
        /// </summary>
        public bool IsEffectEnd { get; private set; }

        private Func<GameObject> _getLoadedEffectObject;
        private Func<Vector3> _getPosition;
        protected GameObject _effectObject;
        private Effect _effect;

        /// <summary>
        /// 보드에 연출 되는 이펙트 (추격 관련)
        /// </summary>
        public bool IsFollow { get; private set; }

        public bool IsFollowPosition { get; private set; }

        // 추적하고 (포지션 및 회전 등을) 보낸다.
        public bool IsFollowAll { get; private set; }

        /// <summary>
        /// Set only by the transform constructor. It is the source for IsFollow and IsFollowAll.
        /// </summary>
        private Transform _targetTransform;

        public Func<GameObject> GetLoadedGameObject
        {
            get { return _getLoadedEffectObject; }
        }

        public PlayEffectVfx(
            Func<GameObject> getLoadedEffectObject, Transform baseTransform,
            bool isFollow = false, bool isFollowPosition = false, bool isFollowAll = false)
        {
            // In recovery nothing is stored, and Play returns before touching the empty delegates.
            if (BattleManagerBase.GetIns().IsRecovery) return;

            IsFollow = isFollow;
            IsFollowPosition = isFollowPosition;
            IsFollowAll = isFollowAll;

            _targetTransform = baseTransform;

            // The position delegate reads baseTransform at play time, not at construction.
            Setup(getLoadedEffectObject, () => baseTransform.position);
        }

        public PlayEffectVfx(
            Func<GameObject> getLoadedEffectObject, Vector3 position,
            bool isFollow = false, bool isFollowPosition = false)
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            IsFollow = isFollow;
            IsFollowPosition = isFollowPosition;

            _targetTransform = null;

            // The fixed position is wrapped so Setup and FollowTarget can treat it like any other
            // position delegate.
            Setup(getLoadedEffectObject, () => position);
        }

        public PlayEffectVfx(
            Func<GameObject> getLoadedEffectObject, Func<Vector3> getPosition,
            bool isFollow = false, bool isFollowPosition = false)
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            IsFollow = isFollow;
            IsFollowPosition = isFollowPosition;

            _targetTransform = null;

            Setup(getLoadedEffectObject, getPosition);
        }

        private void Setup(Func<GameObject> getLoadedEffectObject, Func<Vector3> getPosition)
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            _getLoadedEffectObject = getLoadedEffectObject;
            _getPosition = getPosition;
        }

        public override void Play()
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;
            base.Play();

            // The effect object is fetched lazily at play time, so it can come from a load step
            // that finished earlier in the same sequence. A null result ends the vfx without
            // playing anything.
            _effectObject = _getLoadedEffectObject.Invoke();
            if (_effectObject == null)
            {
                IsEnd = true;
                return;
            }

            _effectObject.SetActive(true);
            _effectObject.transform.position = _getPosition();

            _effect = _effectObject.GetComponent<Effect>();
            _effect.Play();

            // The vfx ends immediately after the effect starts. ParallelVfxPlayer then hands an
            // ended child to VfxMgr.CheckAndAddEffectVfxList, and UpdateEffect keeps running the
            // effect until it stops.
            IsEnd = true;
        }

        /// <summary>
        /// Each call moves the effect to its target and then removes it once the Effect is no
        /// longer playing.
        /// </summary>
        public void UpdateEffect()
        {
            if (_effectObject == null)
            {
                IsEffectEnd = true;
                return;
            }

            FollowTarget();
            RemoveCheck();
        }

        public void RemoveCheck()
        {
            if (_effect.IsPlay()) return;
            DestroyEffect();
        }

        /// <summary>
        /// The checks run in sequence, so a later enabled mode overwrites the position set by an
        /// earlier one. IsFollowAll also copies rotation and scales by 1/1.2, so a target scale of
        /// 1.2 gives 1.0.
        /// </summary>
        public void FollowTarget()
        {
            if (IsFollow && _targetTransform != null)
            {

                _effectObject.transform.position = _targetTransform.position;
            }

            if (IsFollowPosition && _getPosition != null)
            {
                _effectObject.transform.position = _getPosition();
            }

            if (IsFollowAll && _targetTransform != null)
            {
                _effectObject.transform.position = _targetTransform.position;
                _effectObject.transform.localScale = _targetTransform.localScale / 1.2f;
                _effectObject.transform.rotation = _targetTransform.rotation;
            }

        }

        /// <summary>
        /// Destroys the object that holds the Effect component and marks the effect as ended.
        /// </summary>
        public void DestroyEffect()
        {
            GameObject.Destroy(_effect.gameObject);
            IsEffectEnd = true;
        }
    }
}
