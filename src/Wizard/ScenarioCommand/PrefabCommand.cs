/*
 * Runs a command that updates an existing prefab effect. It parses optional key/value pairs into
 * nullable fields, where null means the key was absent. It builds a callback that looks up the
 * effect by type and ID and applies only the properties that were supplied: active state,
 * visibility, lifetime, position, offset, direction, scale, follow target and layer. The callback
 * is passed to scenario.Exec with a delay and a cancel-on-transition flag, so the dictionary
 * lookups happen when the callback runs, not at parse time.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// プレハブ　更新
    /// </summary>
    public class PrefabCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            ScenarioFormat.PREFAB_TYPE? type = null;
            string id = null;
            ScenarioFormat.SHOW? show = null;
            ScenarioFormat.VISIBILITY? visibility = null;
            ScenarioFormat.PREFAB_VALID_PERIOD? period = null;
            float? time = null;
            float? posX = null;
            float? posY = null;
            float? posZ = null;
            float? scalePosOffsetY = null; //スケールの値を変えたときに埋まらないように動かすオフセット
            float? posOffsetY = null;
            float? posOffsetX = null;
            float? posOffsetZ = null;
            ScenarioFormat.DIR? dir = null;
            float? scale = null;
            string followCharaId = null;
            ScenarioFormat.CHARA_LAYER? layer = null;
            float delayTime = 0;
            bool hasCancelOnTrans = false;

            // Position and offset use flags rather than null checks because each axis is optional;
            // setting any single axis is enough to apply that group.
            bool isSetPos = false;
            bool isSetPosOffset = false;
            // Keys and values alternate in dataList, so an odd count indexes past the end.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.PREFAB_KEY key = (ScenarioFormat.PREFAB_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.PREFAB_KEY.タイプ:
                        type = (ScenarioFormat.PREFAB_TYPE)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.ID:
                        id = value;
                        break;
                    case ScenarioFormat.PREFAB_KEY.表示:
                        show = (ScenarioFormat.SHOW)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.可視:
                        visibility = (ScenarioFormat.VISIBILITY)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.有効期間:
                        period = (ScenarioFormat.PREFAB_VALID_PERIOD)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.有効期間_時間:
                        time = float.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置X:
                        posX = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置Y:
                        posY = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置Z:
                        posZ = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置オフセットX:
                        posOffsetX = float.Parse(value);
                        isSetPosOffset = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置オフセットY:
                        posOffsetY = float.Parse(value);
                        isSetPosOffset = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.位置オフセットZ:
                        posOffsetZ = float.Parse(value);
                        isSetPosOffset = true;
                        break;
                    case ScenarioFormat.PREFAB_KEY.向き:
                        dir = (ScenarioFormat.DIR)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.スケール:
                        // The scale may be a keyword instead of a number; either keyword takes the
                        // current value from the UI.
                        if (value == "BG_EFFECT_SCALE")
                        {
                            scale = scenarioUI.Background.GetEffectScale().x;
                            // Scaling with the background effect scale also adds this fixed Y
                            // offset and switches on the offset group, even if no offset key was
                            // given.
                            scalePosOffsetY = -0.0625f;
                            isSetPosOffset = true;
                        }
                        else if (value == "CHARA_STILL_SCALE")
                        {
                            scale = scenarioUI.GetCharaStillScale();
                        }
                        else
                        {
                            scale = float.Parse(value);
                        }
                        break;
                    case ScenarioFormat.PREFAB_KEY.キャラ追従:
                        followCharaId = value;
                        break;
                    case ScenarioFormat.PREFAB_KEY.前後関係:
                        layer = (ScenarioFormat.CHARA_LAYER)int.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.PREFAB_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        hasCancelOnTrans = int.Parse(value) == 0;
                        break;
                }
            }

            // 実行
            Timer.OnEndDelegate callback = () =>
            {
                // Background effects come from BgEffectList. Any other type, including an absent
                // one, falls back to CharaEffectList. Both lookups use the indexer, so an unknown
                // ID fails there.
                PrefabData prefab =
                    type == ScenarioFormat.PREFAB_TYPE.背景エフェクト
                    ? scenario.BgEffectList[id]
                    : scenario.CharaEffectList[id];

                if (show != null)
                {
                    prefab.SetActive(show == ScenarioFormat.SHOW.ON);
                }
                if (visibility != null)
                {
                    prefab.SetVisibility(visibility == ScenarioFormat.VISIBILITY.ON);
                }

                // A valid-period setting takes priority: the timed lifetime is used only when no
                // period was given. Period values other than the two handled cases schedule
                // nothing.
                if (period != null)
                {
                    switch (period)
                    {
                        case ScenarioFormat.PREFAB_VALID_PERIOD.メッセージが終わるまで:
                            scenario.OnEndMessageCallback
                                += () => { InactivePrefab(prefab, type.GetValueOrDefault()); };
                            break;
                        case ScenarioFormat.PREFAB_VALID_PERIOD.次に遷移するまで:
                            scenario.OnTransNextCallback
                                += () => { InactivePrefab(prefab, type.GetValueOrDefault()); };
                            break;
                    }
                }
                else if (time != null)
                {
                    // After the given number of seconds the scenario's timer manager runs the
                    // deactivation.
                    Timer timer = new Timer((float)time, () => { InactivePrefab(prefab, type.GetValueOrDefault()); });
                    scenario.TimerMgr.Add(timer);
                }

                if (isSetPos)
                {
                    // Axes that were not supplied are passed as null.
                    prefab.SetPos(posX, posY, posZ);
                }
                if (isSetPosOffset)
                {
                    // The scale offset is added to any explicit Y offset. For example, 0.5 plus
                    // -0.0625 gives 0.4375; with no explicit Y, the offset becomes -0.0625.
                    if (scalePosOffsetY != null)
                    {
                        posOffsetY = posOffsetY != null
                            ? (float)posOffsetY + (float)scalePosOffsetY
                            : (float)scalePosOffsetY;
                    }
                    prefab.SetPosOffset(posOffsetX, posOffsetY, posOffsetZ);
                }
                if (dir != null)
                {
                    prefab.SetDir((ScenarioFormat.DIR)dir);
                }
                if (scale != null)
                {
                    prefab.SetScale((float)scale);
                }
                if (followCharaId != null)
                {
                    // "-" clears the follow target; any other value is looked up in the scenario's
                    // character list.
                    prefab.SetFollowTargetChara(followCharaId != "-"
                      ? scenario.CharaList[followCharaId]
                      : null
                    );
                }
                if (layer != null)
                {
                    prefab.SetLayer((ScenarioFormat.CHARA_LAYER)layer);
                }
            };

            // The delay and the cancel flag decide when the callback runs, or whether a transition
            // drops it first.
            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }

        /// <summary>プレハブを非表示</summary>
        private void InactivePrefab(PrefabData prefab, ScenarioFormat.PREFAB_TYPE type)
        {
            // The type argument is not used; the effect is only deactivated.
            prefab.SetActive(false);
        }
    }
}
