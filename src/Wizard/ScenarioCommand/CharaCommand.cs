/*
 * Changes one scenario character. It parses an ID plus any of visibility, lifetime, position,
 * offset, layer, direction, scale, face and motion. It then builds one delegate that looks the
 * character up in scenario.CharaList and applies only the properties that were given. A lifetime
 * hooks hiding the character onto scenario.OnEndMessageCallback, scenario.OnTransNextCallback, or
 * a Timer in scenario.TimerMgr. The after-voice face and motion are queued on
 * scenario.OnEndVoiceCallback. The whole delegate goes to scenario.Exec with the parsed delay and
 * cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class CharaCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            // Every optional setting starts null and stays null when its key is absent. The
            // delegate tests HasValue or null before applying each one.
            string id = null;
            ScenarioFormat.SHOW? show = null;
            ScenarioFormat.CHARA_VALID_PERIOD? period = null;
            float? time = null;
            float? posX = null;
            float? posY = null;
            float? posZ = null;
            float? scalePosOffsetY = null;
            float? posOffsetY = null;
            float? posOffsetX = null;
            float? posOffsetZ = null;
            ScenarioFormat.CHARA_LAYER? layer = null;
            ScenarioFormat.DIR? dir = null;
            float? scale = null;
            string face = null;
            string motion = null;
            string faceOnEndVoice = null;
            string motionOnEndVoice = null;

            float delay = 0;
            bool isCancelOnChangeState = false;
            // Any of the three axis keys sets this. Giving only 位置X still calls SetPos, with Y and
            // Z passed as null.
            bool isSetPos = false;
            bool isSetPosOffset = false;
            // 立ち絵用スケール
            bool isCharaStill = false;


            // Key/value pairs as in the other commands. The last occurrence of a key wins.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.CHARA_KEY key = (ScenarioFormat.CHARA_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.CHARA_KEY.ID:
                        id = value;
                        break;

                    case ScenarioFormat.CHARA_KEY.表示:
                        show = (ScenarioFormat.SHOW)int.Parse(value);
                        break;

                    case ScenarioFormat.CHARA_KEY.有効期間:
                        period = (ScenarioFormat.CHARA_VALID_PERIOD)int.Parse(value);
                        break;
                    case ScenarioFormat.CHARA_KEY.有効期間_時間:
                        time = float.Parse(value);
                        break;

                    case ScenarioFormat.CHARA_KEY.位置X:
                        posX = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.CHARA_KEY.位置Y:
                        posY = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.CHARA_KEY.位置Z:
                        posZ = float.Parse(value);
                        isSetPos = true;
                        break;
                    case ScenarioFormat.CHARA_KEY.位置オフセットX:
                        posOffsetX = float.Parse(value);
                        isSetPosOffset = true;
                        break;
                    case ScenarioFormat.CHARA_KEY.位置オフセットY:
                        posOffsetY = float.Parse(value);
                        isSetPosOffset = true;
                        break;
                    case ScenarioFormat.CHARA_KEY.位置オフセットZ:
                        posOffsetZ = float.Parse(value);
                        isSetPosOffset = true;
                        break;

                    case ScenarioFormat.CHARA_KEY.前後関係:
                        layer = (ScenarioFormat.CHARA_LAYER)int.Parse(value);
                        break;

                    case ScenarioFormat.CHARA_KEY.向き:
                        dir = (ScenarioFormat.DIR)int.Parse(value);
                        break;

                    case ScenarioFormat.CHARA_KEY.スケール:
                        // The literal CHARA_STILL_SCALE takes the scale from
                        // scenarioUI.GetCharaStillScale() and also sets isCharaStill. That scale
                        // is read at parse time, not when the delegate runs. Any other value must
                        // parse as a float.
                        if(value == "CHARA_STILL_SCALE")
                        {
                            isCharaStill = true;
                            scale = scenarioUI.GetCharaStillScale();
                        }
                        else
                        {
                            scale = float.Parse(value);
                        }
                        break;

                    case ScenarioFormat.CHARA_KEY.表情:
                        face = value;
                        break;

                    case ScenarioFormat.CHARA_KEY.動き:
                        motion = value;
                        break;

                    case ScenarioFormat.CHARA_KEY.ボイス終了後の表情:
                        faceOnEndVoice = value;
                        break;

                    case ScenarioFormat.CHARA_KEY.ボイス終了後の動き:
                        motionOnEndVoice = value;
                        break;

                    case ScenarioFormat.CHARA_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.CHARA_KEY.実行遅延遷移時キャンセル:
                        // 0 turns the cancel flag on, and other integers leave it off.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // CharaList is a Dictionary, so a missing or never-given id throws
                // KeyNotFoundException or ArgumentNullException when the delegate runs, before any
                // property is touched.
                CharaData charaData = scenario.CharaList[id];

                // 表示状態を変更
                if (show.HasValue)
                {
                    // Any SHOW value other than ON hides the character.
                    charaData.SetActive(show == ScenarioFormat.SHOW.ON);
                }

                // 有効期間を指定していたら設定する
                if (period.HasValue)
                {
                    // A lifetime value outside the two cases below registers nothing. Because the
                    // time branch is an else-if, 有効期間_時間 is ignored whenever 有効期間 is given.
                    switch (period.GetValueOrDefault())
                    {
                        case ScenarioFormat.CHARA_VALID_PERIOD.メッセージが終わるまで:
                            // The handler hides the charaData captured by this run of the
                            // delegate, each time OnEndMessageCallback is invoked.
                            scenario.OnEndMessageCallback += delegate ()
                            {
                                InactiveChara(charaData);
                            };
                            break;

                        case ScenarioFormat.CHARA_VALID_PERIOD.次に遷移するまで:
                            scenario.OnTransNextCallback += delegate ()
                            {
                                InactiveChara(charaData);
                            };
                            break;
                    }
                }
                else if (time.HasValue)
                {
                    // Example: 有効期間_時間 of 2.5 with no 有効期間 adds a Timer of 2.5 whose end calls
                    // InactiveChara. The units are whatever Timer uses.
                    scenario.TimerMgr.Add(new Timer(time.Value, delegate ()
                    {
                        InactiveChara(charaData);
                    }));
                }

                if (isSetPos)
                {
                    // Axes absent from the command arrive as null, and the final false is always
                    // passed.
                    charaData.SetPos(posX, posY, posZ, false);
                }

                // 位置オフセットを指定していたら更新する
                if (isSetPosOffset)
                {
                    if (scalePosOffsetY.HasValue)
                    {
                        posOffsetY = posOffsetY.HasValue ? posOffsetY.Value + scalePosOffsetY.Value : scalePosOffsetY.Value;
                    }
                    // Only the offset axes that were given are non-null. As with SetPos, a single
                    // offset key is enough to trigger the call.
                    charaData.SetPosOffset(posOffsetX, posOffsetY, posOffsetZ);
                }

                // 前後関係を指定していたら設定する
                if (layer.HasValue)
                {
                    charaData.SetLayer(layer.Value);
                }

                // 向きを指定していたら設定する
                if (dir.HasValue)
                {
                    charaData.SetDir(dir.Value);
                }

                // スケールを指定していたら設定する
                if (scale.HasValue)
                {
                    charaData.SetScale(scale.Value);
                }

                // 動きを指定していたら設定する
                if (motion != null)
                {
                    charaData.SetMotion(motion);
                }

                // 表情を指定していたら設定する
                if (face != null)
                {
                    charaData.SetFace(face);

                    // 喋るキャラなら
                    if (charaData.IsSpeakFace)
                    {
                        // The IsSpeakFace check runs after SetFace has applied the new face. The
                        // character is added once per command that sets a face on it.
                        scenario.SpeakingCharaList.Add(charaData);
                    }
                }

                // ボイス終了時に動きや表情をつける
                if (motionOnEndVoice != null)
                {
                    // Both after-voice handlers are added with +=, so when OnEndVoiceCallback
                    // fires the motion handler runs before the face handler, in subscription
                    // order.
                    scenario.OnEndVoiceCallback += delegate ()
                    {
                        charaData.SetMotion(motionOnEndVoice);
                    };
                }
                if (faceOnEndVoice != null)
                {
                    scenario.OnEndVoiceCallback += delegate ()
                    {
                        charaData.SetFace(faceOnEndVoice);
                    };
                }

                // 立ち絵用スケールの場合は追加オフセットを設定
                if (isCharaStill)
                {
                    // This runs last in the delegate, after SetPos, SetPosOffset and SetScale. It
                    // runs only when the scale came from CHARA_STILL_SCALE.
                    charaData.SetPosOffsetForStill();
                }
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }

        /// <summary>
        /// This is the only action each of the three lifetime paths takes when the lifetime ends.
        /// </summary>
        private void InactiveChara(CharaData chara)
        {
            chara.SetActive(false);
        }
    }
}
