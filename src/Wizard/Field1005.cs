/*
 * Background for field 1005. Once the 3D field object is found, it is attached under the game
 * manager and its model, particle systems and audio are wired up. Its objects' particle shaders
 * are then converted, and loading is marked done. The opening coroutine plays a sound and the
 * opening particles, then moves the battle camera through two 2-second tween pairs, from a fixed
 * start pose to its battle pose. The shake coroutine plays the shake particles. Both coroutines
 * read _fieldParticleSystemDictionary by keys that BattleFieldBuild adds, so they depend on the
 * build callback having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class Field1005 : BackGroundBase
    {
        public Field1005(string bgmId = "NONE") : base(bgmId)
        {

        }

        public override int FieldId
        {
            get
            {
                return 1005;
            }
        }

        protected override void BattleFieldBuild()
        {
            BattleCoroutine.GetInstance().StartCoroutine(
                ObjectChecker(
                    0.5f,
                    this._str3DFieldPath,
                    () =>
                    {
                        // The field is found again by the same path given to ObjectChecker, then
                        // reparented under the game manager object.
                        this.Field = GameObject.Find(this._str3DFieldPath);
                        this.Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
                        this.GimicAudioList = this.Field.GetComponent<AudioList>().GimicAudioList;

                        // Child lookups use fixed names; a missing child makes Find return null
                        // and the next access throw.
                        this._fieldModel = this.Field.transform.Find("md_bf_1005_root").gameObject;
                        this._fieldParticles = this._fieldModel.transform.Find("Particles1005").gameObject;
                        this._fieldParticleSystemDictionary.Add("opening", this._fieldParticles.transform.Find("opening").GetComponent<ParticleSystem>());
                        this._fieldParticleSystemDictionary.Add("shake", this._fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());

                        // 親パスのキーのリストを取ります
                        List<string> keyList = new List<string>(this._fieldObjDictionary.Keys);
                        List<GameObject> fieldObjList = new List<GameObject>();
                        // Copies the dictionary values into a list, in key order, for the shader
                        // call.
                        for (int findNum = 0; findNum < this._fieldObjDictionary.Count; findNum++)
                        {
                            fieldObjList.Add(this._fieldObjDictionary[keyList[findNum]]);
                        }

                        GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(
                            fieldObjList,
                            ()=>
                            {
                                // IsLoadDone becomes true only inside the shader callback, after
                                // the global colour component has been found.
                                this.SetShaderGlobalColorBG = this.Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                                IsLoadDone = true;
                            },
                            true,
                            true);
                    }));
        }

        public override void StartFieldSetEffect(Vector3 pos)
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1005, pos, null);
        }

        public override void StartFieldTapEffect(int areaId, Vector3 pos)
        {
            base.StartFieldTapEffect(areaId, pos);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1005_1, pos, null);
        }

        protected override IEnumerator RunFieldOpening()
        {
            // Both sound IDs are built from _str3DFieldNo.
            GameMgr.GetIns().GetSoundMgr().PlaySeByStr($"se_field_{this._str3DFieldNo}_appear_1", $"se_field_{this._str3DFieldNo}", 0f, 0);
            this._fieldParticleSystemDictionary["opening"].Play();
            // The camera starts from a fixed local pose. The move and rotate tweens run together
            // for 2 seconds, and the wait below lets them finish before the second pair starts.
            this._battleCamera.Camera.transform.localPosition = new Vector3(-2305f, -1938f, -227f);
            this._battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-42f, 90, -90));
            iTween.MoveTo(this._battleCamera.Camera.gameObject, iTween.Hash(
                "position", new Vector3(332f, 300f, -218f),
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad
            ));

            iTween.RotateTo(this._battleCamera.Camera.gameObject, iTween.Hash(
                "rotation", new Vector3(-42f, 112f, -104f),
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad
            ));
            yield return new WaitForSeconds(2f);

            iTween.MoveTo(this._battleCamera.Camera.gameObject, iTween.Hash(
                "position", this._battleCamera.BattleCameraPos,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo
            ));

            iTween.RotateTo(this._battleCamera.Camera.gameObject, iTween.Hash(
                "rotation", this._battleCamera.BattleCameraRot,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo
            ));
            // The return tweens are not waited on; the coroutine ends after a zero-second wait.
            yield return new WaitForSeconds(0);
        }
        protected override IEnumerator RunFieldShake()
        {
            this._fieldParticleSystemDictionary["shake"].Play();
            yield return new WaitForSeconds(0);
        }
    }
}
