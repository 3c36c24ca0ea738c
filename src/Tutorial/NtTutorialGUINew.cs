/*
 * A Unity editor panel for tutorial steps, built on NGUI widgets. Typing a tutorial id in the tips
 * input looks that record up in Data.Master.ZenvalorTutorialDic and loads it into a scrolling grid
 * of labelled rows, one per ValueType. Each row holds the record in mData and writes edits back
 * into it as the user types. Awake must run first: it hides the row template, wires the input and
 * the three buttons, and builds the rows through InitUI and GetOne. OnEnable runs on each
 * Show(true) and rebuilds the id and enum-name string lists, while the start and stop buttons hand
 * the record at mcurTutorialId to NtTutorialMgr and the EventDispatcher.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Tutorial
{
    public class NtTutorialGUINew : MonoBehaviour
    {
        /// <summary>
        /// Each value picks which field of ZenvalorTutorialData a row shows and edits. None and
        /// PageTypeId share 0, so a row left at its default edits page_type_id, and the switch
        /// handles both under the None case.
        /// </summary>
        public enum ValueType
        {
            None = 0,
            PageTypeId = 0,
            /// <summary>
            /// Each member after PageTypeId counts up from 0 by one, so Desc is 1, PosX is 3 and
            /// IPhoneXY is 27. The shown code uses these numbers only as keys in
            /// OnChangeByValueType's switch.
            /// </summary>
            Desc,
            DelayTime,
            PosX,
            PosY,
            EmerceType,
            ComponentPath,
            UIType,
            SmallHandType,
            SmallHandPosX,
            SmallHandPosY,
            BigHandType,
            BigHandPosX,
            BigHandPosY,
            HighLightWidth,
            HighLightHeigh,
            IsFinished,
            IsConverMask,
            ChapterId,
            TurnId,
            GapTime,
            /// <summary>
            /// The misspelt name is the one the switch and InitUI use for the row that edits
            /// mData.RotationX.
            /// </summary>
            RotiaionX,
            RotationY,
            IsSpell,
            Pos43X,
            Pos43Y,
            IPhoneXX,
            IPhoneXY,
        }



        /// <summary>
        /// One editable row of the grid, which maps a single field of a ZenvalorTutorialData record
        /// to an input widget. InitUI must set mValueType before SetInputData runs, or the row
        /// edits page_type_id, the field that the default value selects.
        /// </summary>
        public class InputeItemInfo
        {
            /// <summary>
            /// Shows the field's value as text. OnChangeByValueType(false) reads the user's edit
            /// back from this label, not from mInput.value.
            /// </summary>
            public UILabel mtxtValue;
            public UIInputWizard mInput;
            public UILabel mtxtName;
            public GameObject mObj;
            /// <summary>
            /// The record this row reads from and writes to. Every row receives the same record
            /// through IntiTutorialData, so all the rows edit one object at a time.
            /// </summary>
            public ZenvalorTutorialData mData;
            public ValueType mValueType = ValueType.None;

            /// <summary>
            /// Expects the cloned row object to carry a UIInputWizard on its root and to have
            /// children named txtName and txtValue. Transform.Find returns null when a child is
            /// missing, and GetComponent on that null then throws.
            /// </summary>
            public InputeItemInfo(GameObject itemObj)
            {
                mObj = itemObj;
                mtxtName = itemObj.transform.Find("txtName").GetComponent<UILabel>();
                mtxtValue = itemObj.transform.Find("txtValue").GetComponent<UILabel>();
                mInput = itemObj.transform.GetComponent<UIInputWizard>();
                // Every change to the input parses the label text and stores it in the matching
                // field of mData. The record is therefore updated on each keystroke, not only on
                // submit.
                EventDelegate.Set(mInput.onChange, delegate () {
                    OnChangeByValueType(false);
                });
                // NGUI's EventDelegate.Set replaces whatever is already on the list. Submitting
                // therefore runs only this empty delegate, and the value has already been stored
                // by onChange.
                EventDelegate.Set(mInput.onSubmit, delegate () {
                });

            }


            /// <summary>
            /// Works in two directions, chosen by isSetValue. When it is true, the method sets the
            /// input's validation to fit the field (Integer for ints and enum codes, Float for
            /// floats, None for text) and shows mData's current value in both the label and the
            /// input. When it is false, it parses the label text into the same field. The input
            /// cannot go from a text to a numeric field without the validation change, because
            /// SetInputData always passes true first.
            /// </summary>
            void OnChangeByValueType(bool isSetValue = true)
            {
                switch (mValueType)
                {
                    // Handles both None and PageTypeId, because the two share the value 0.
                    case ValueType.None:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.page_type_id.ToString();
                            }
                            else
                            {
                                // SafeConvertInt turns empty text into 0 and a lone "-" into -1,
                                // so a half-typed negative number still stores a value. For
                                // example, typing "-5" stores -1 after the first key and -5 after
                                // the second.
                                mData.page_type_id = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.Desc:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.None;
                                // Desc is free text, so it is copied straight through with no
                                // validation or parsing.
                                mInput.value = mtxtValue.text = mData.desc;
                            }
                            else
                            {
                                mData.desc = mtxtValue.text;
                            }
                        }
                        break;

                    case ValueType.DelayTime:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.delay_time.ToString();
                            }
                            else
                            {
                                // Float rows use SafeConvert, which maps "" to 0 and "-" to -1;
                                // "2.5" is stored as 2.5f.
                                mData.delay_time = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.PosX:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.posX.ToString();
                            }
                            else
                            {
                                mData.posX = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.PosY:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.posY.ToString();
                            }
                            else
                            {
                                mData.posY = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.Pos43X:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.pos43X.ToString();
                            }
                            else
                            {
                                mData.pos43X = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.Pos43Y:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.pos43Y.ToString();
                            }
                            else
                            {
                                mData.pos43Y = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.IPhoneXX:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.iPhoneXX.ToString();
                            }
                            else
                            {
                                mData.iPhoneXX = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.IPhoneXY:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.iPhoneXY.ToString();
                            }
                            else
                            {
                                mData.iPhoneXY = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.EmerceType:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.emerce_type.ToString();
                            }
                            else
                            {
                                mData.emerce_type = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.ComponentPath:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.None;
                                mInput.value = mtxtValue.text = mData.component_path.ToString();
                            }
                            else
                            {
                                // The path is stored as typed, with no parsing, so an empty field
                                // stores an empty string.
                                mData.component_path = mtxtValue.text;
                            }
                        }
                        break;

                    case ValueType.UIType:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                // The enum is shown as its underlying integer, so the user edits a
                                // number rather than a member name.
                                mInput.value = mtxtValue.text = ((int)mData.mUIType).ToString();
                            }
                            else
                            {
                                // The integer is cast without a range check. Typing 20 stores
                                // (NtTutorialUIType)20 even if no member has that value, whatever
                                // range the row's label suggests.
                                mData.mUIType = (NtTutorialUIType)SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.SmallHandType:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = ((int)mData.mSmallHandType).ToString();
                            }
                            else
                            {
                                // Like UIType, any integer is accepted and cast to
                                // NtSmallHandType.
                                mData.mSmallHandType = (NtSmallHandType)SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.SmallHandPosX:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.SmallHandPosX.ToString();
                            }
                            else
                            {
                                mData.SmallHandPosX = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.SmallHandPosY:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.SmallHandPosY.ToString();
                            }
                            else
                            {
                                mData.SmallHandPosY = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.BigHandType:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = ((int)mData.mBigHandType).ToString();
                            }
                            else
                            {
                                // Any integer is accepted here as well and cast to NtBigHandType,
                                // unchecked against the range in the row label.
                                mData.mBigHandType = (NtBigHandType)SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.BigHandPosX:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.BigHandPosX.ToString();
                            }
                            else
                            {
                                mData.BigHandPosX = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.BigHandPosY:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.BigHandPosY.ToString();
                            }
                            else
                            {
                                mData.BigHandPosY = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;

                    // This row, named HighLightHeigh in the enum, edits the HighLightHeight field.
                    case ValueType.HighLightHeigh:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.HighLightHeight.ToString();
                            }
                            else
                            {
                                mData.HighLightHeight = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.HighLightWidth:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.HighLightWidth.ToString();
                            }
                            else
                            {
                                mData.HighLightWidth = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.IsFinished:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                // IsFinished is an int field, shown and parsed as an integer and
                                // not as a bool.
                                mInput.value = mtxtValue.text = mData.IsFinished.ToString();
                            }
                            else
                            {
                                mData.IsFinished = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.IsConverMask:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                // The enum member is spelt IsConverMask, but the field it edits is
                                // IsCoverMask.
                                mInput.value = mtxtValue.text = mData.IsCoverMask.ToString();
                            }
                            else
                            {
                                mData.IsCoverMask = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.ChapterId:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.chapter_id.ToString();
                            }
                            else
                            {
                                mData.chapter_id = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.TurnId:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                mInput.value = mtxtValue.text = mData.turn_id.ToString();
                            }
                            else
                            {
                                mData.turn_id = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.GapTime:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.gap_time.ToString();
                            }
                            else
                            {
                                mData.gap_time = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.RotiaionX:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.RotationX.ToString();
                            }
                            else
                            {
                                mData.RotationX = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;

                    case ValueType.RotationY:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Float;
                                mInput.value = mtxtValue.text = mData.RotationY.ToString();
                            }
                            else
                            {
                                mData.RotationY = SafeConvert(mtxtValue.text);
                            }
                        }
                        break;
                    case ValueType.IsSpell:
                        {
                            if (isSetValue)
                            {
                                mInput.validation = UIInput.Validation.Integer;
                                // IsSpell is an int field and is handled like the other integer
                                // rows.
                                mInput.value = mtxtValue.text = mData.IsSpell.ToString();
                            }
                            else
                            {
                                mData.IsSpell = SafeConvertInt(mtxtValue.text);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// This override lasts only until the next SetInputData call, because
            /// OnChangeByValueType(true) sets the validation again for the row's field.
            /// </summary>
            public void SetInputValidation(UIInput.Validation validation)
            {
                mInput.validation = validation;
            }

            /// <summary>
            /// Stores the record first, because OnChangeByValueType reads mData. It then fills the
            /// row from the record and sets the row's validation.
            /// </summary>
            public void SetInputData(ZenvalorTutorialData data)
            {
                mData = data;
                OnChangeByValueType(true);
            }
        }

        /// <summary>
        /// Filled by OnInitData from every value in ZenvalorTutorialDic, in the order the
        /// dictionary enumerates them.
        /// </summary>
        List<ZenvalorTutorialData> mList = new List<ZenvalorTutorialData>();
        /// <summary>
        /// Runs in parallel with mList: entry i is a label built from mList[i].id.
        /// </summary>
        List<string> mListStr = new List<string>();
        /// <summary>
        /// The name of each NtTutorialUIType value from 0 to 16, built in OnInitData.
        /// </summary>
        List<string> mUiTypeStr = new List<string>();
        List<string> mSmallHandTypeStr = new List<string>();
        List<string> mBigHandTypeStr = new List<string>();
        /// <summary>
        /// One entry per NtTutorialPageId value from 0 to 15, each as "Name-number".
        /// </summary>
        List<string> mPageIdList = new List<string>();
        int selectIndex = 0;
        [SerializeField]
        UIGrid mGrid;
        [SerializeField]
        GameObject mInputObj;
        [SerializeField]
        UIScrollView mScrollView;
        /// <summary>
        /// The row cache used by GetOne. Position i holds the row that InitUI configured at index
        /// i.
        /// </summary>
        List<InputeItemInfo> mInputList = new List<InputeItemInfo>();
        [SerializeField]
        UIInputWizard mInputTips;
        [SerializeField]
        UILabel mtxtInputTips;
        [SerializeField]
        UIButton mBtnStart;
        [SerializeField]
        UIButton mBtnStop;
        [SerializeField]
        UIButton mBtnStartForceTuotiral;
        /// <summary>
        /// The tutorial id last typed into mInputTips, which the start buttons look up. It stays 0
        /// until something is typed, and it changes even when the typed id is not in the
        /// dictionary.
        /// </summary>
        int mcurTutorialId = 0;
        /// <summary>
        /// Activating the panel runs OnEnable, and through it OnInitData, so the string lists are
        /// rebuilt each time the panel is shown.
        /// </summary>
        public void Show(bool flag)
        {
            this.gameObject.SetActive(flag);
        }
        void OnEnable()
        {
            OnInitData();
        }

        /// <summary>
        /// Clears all six lists before anything else. If Data.Master or its tutorial dictionary is
        /// missing or empty, the lists are left empty rather than holding stale entries.
        /// </summary>
        public void OnInitData()
        {
            this.mList.Clear();
            this.mListStr.Clear();
            this.mUiTypeStr.Clear();
            this.mSmallHandTypeStr.Clear();
            this.mBigHandTypeStr.Clear();
            this.mPageIdList.Clear();
            if (Data.Master == null)
            {
                return;
            }

            var dic = Data.Master.ZenvalorTutorialDic;
            if (dic == null || dic.Count == 0)
            {
                return;
            }


            foreach(var item in dic)
            {
                this.mList.Add(item.Value);
                // The label is a fixed prefix followed by the record id; record id 12, for
                // example, gives the prefix plus "12".
                this.mListStr.Add("引导ID:" + item.Value.id);
            }

            // Casts each index to the enum and takes its name. C# gives the plain number as the
            // name of any index that has no member, so index 16 gives "16" if no member has that
            // value.
            for (int i=0;i< 17;i++)
            {
                this.mUiTypeStr.Add(((NtTutorialUIType)i).ToString());
            }

            for (int i = 0; i < 5; i++)
            {
                this.mSmallHandTypeStr.Add(((NtSmallHandType)i).ToString());
            }

            for (int i = 0; i < 5; i++)
            {
                this.mBigHandTypeStr.Add(((NtBigHandType)i).ToString());
            }

            // The "-" plus index suffix keeps the numeric page id visible beside its name, as in
            // "Name-3".
            for (int i=0;i< 16;i++)
            {
                this.mPageIdList.Add(((NtTutorialPageId)i).ToString() + "-" + i);
            }


        }

        /// <summary>
        /// Parses a float field's text for the rows. Null or empty text gives 0, and a lone "-"
        /// gives -1 so a half-typed negative number is accepted. Any other text goes to
        /// float.Parse, which throws FormatException on text it cannot parse.
        /// </summary>
        static float SafeConvert(string s)
        {
            float result = 0;
            if (!string.IsNullOrEmpty(s))
            {
                if (s.Equals("-"))
                {
                    return -1.0f;
                }
                result = float.Parse(s);
            }
               
            return result;
        }

        /// <summary>
        /// The integer twin of SafeConvert, with the same rules: "" gives 0, "-" gives -1, "42"
        /// gives 42, and other text goes to int.Parse.
        /// </summary>
        static int SafeConvertInt(string s)
        {
            int result = 0;
            if (!string.IsNullOrEmpty(s))
            {
                if (s.Equals("-"))
                {
                    return -1;
                }
                result = int.Parse(s);
            }
               
            return result;
        }

        void Awake()
        {
            // The template row is hidden so that only the clones made by GetOne, which GetOne
            // activates, show in the grid.
            mInputObj.SetActive(false);
            // Integer validation limits the id field to digits and a leading minus sign. The lone
            // "-" case in SafeConvertInt covers that sign.
            mInputTips.validation = UIInput.Validation.Integer;
            EventDelegate.Set(mInputTips.onChange, delegate () {
                // Empty text is skipped, so clearing the field leaves both mcurTutorialId and the
                // displayed record unchanged.
                if (mtxtInputTips.text!="")
                {
                    this.mcurTutorialId = SafeConvertInt(mtxtInputTips.text);
                    if (Data.Master!=null&& Data.Master.ZenvalorTutorialDic != null)
                    {
                        // An id not in the dictionary still updates mcurTutorialId, but the rows
                        // keep showing the record loaded before it.
                        if (Data.Master.ZenvalorTutorialDic.ContainsKey(this.mcurTutorialId))
                        {
                            IntiTutorialData(Data.Master.ZenvalorTutorialDic[this.mcurTutorialId]);
                        }

                        
                    }
                    
                }
              

            });

            // The plain start button plays only the record for mcurTutorialId.
            EventDelegate.Set(mBtnStart.onClick, delegate () {
                OnStartTuroial();
            });


            EventDelegate.Set(mBtnStop.onClick, delegate () {
                OnStop();
            });

            // This button calls OnStartTuroial(false), which starts the page tutorial of the
            // current record instead of the single step.
            EventDelegate.Set(mBtnStartForceTuotiral.onClick, delegate () {
                OnStartTuroial(false);
            });

            // The rows are built once, in Awake. Later OnEnable calls refresh only the string
            // lists, not the rows.
            InitUI();
        }

        /// <summary>
        /// Returns the cached row at index, or instantiates a new one from the template. A new row
        /// is appended at the end, so the index matches only when indices are requested in order.
        /// With three rows cached, GetOne(1) returns the existing second row, and GetOne(3) creates
        /// and returns a fourth.
        /// </summary>
        InputeItemInfo GetOne(int index)
        {
            if (this.mInputList.Count>index)
            {
                return this.mInputList[index];
            }
            GameObject go = GameObject.Instantiate(mInputObj);
            // Parenting with transform.parent keeps the clone's world scale, so its local scale is
            // reset to one under the grid. It is then activated because the template it was cloned
            // from is inactive.
            go.transform.parent = this.mGrid.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            InputeItemInfo itemInfo = new InputeItemInfo(go);
            this.mInputList.Add(itemInfo);
            return itemInfo;
        }

        /// <summary>
        /// Configures 28 rows, one for each distinct ValueType value. Each row gets its caption and
        /// the ValueType that picks the field it edits. The rows are requested from GetOne in
        /// strictly increasing order, so each call past the cache creates the next row.
        /// </summary>
        void InitUI()
        {
            int curCount = 0;
            InputeItemInfo one = GetOne(curCount);
            one.mtxtName.text = "当前页码(非剧情选0)";
            // ValueType.None makes this row edit page_type_id.
            one.mValueType = ValueType.None;

            curCount++;
            InputeItemInfo desc = GetOne(curCount);
            desc.mtxtName.text = "文字：";
            desc.mValueType = ValueType.Desc;
          
            curCount++;
            InputeItemInfo delayTime = GetOne(curCount);
            delayTime.mtxtName.text = "窗口延迟时间:";
            delayTime.mValueType = ValueType.DelayTime;
           
            curCount++;
            InputeItemInfo posX = GetOne(curCount);
            posX.mtxtName.text = "位置X:";
            posX.mValueType = ValueType.PosX;
            curCount++;
            InputeItemInfo posY = GetOne(curCount);
            posY.mtxtName.text = "位置Y:";
            posY.mValueType = ValueType.PosY;

            curCount++;
            InputeItemInfo posX43 = GetOne(curCount);
            posX43.mtxtName.text = "4:3位置X:";
            posX43.mValueType = ValueType.Pos43X;
            curCount++;
            InputeItemInfo posY43 = GetOne(curCount);
            posY43.mtxtName.text = "4:3位置Y:";
            posY43.mValueType = ValueType.Pos43Y;

            curCount++;
            InputeItemInfo iphonex = GetOne(curCount);
            iphonex.mtxtName.text = "IPHONEX位置X:";
            iphonex.mValueType = ValueType.IPhoneXX;
            curCount++;
            InputeItemInfo iphonex2 = GetOne(curCount);
            iphonex2.mtxtName.text = "IPHONEX位置Y:";
            iphonex2.mValueType = ValueType.IPhoneXY;

            curCount++;
            InputeItemInfo emerceType = GetOne(curCount);
            emerceType.mtxtName.text = "emerce_type(0-3):";
            emerceType.mValueType = ValueType.EmerceType;

            curCount++;
            InputeItemInfo componentPath = GetOne(curCount);
            componentPath.mtxtName.text = "组件路径：";
            componentPath.mValueType = ValueType.ComponentPath;

            curCount++;
            InputeItemInfo ntUIType = GetOne(curCount);
            ntUIType.mtxtName.text = "UI箭头类型(1-12)：";
            ntUIType.mValueType = ValueType.UIType;

            curCount++;
            InputeItemInfo isSpell = GetOne(curCount);
            isSpell.mtxtName.text = "是否法术牌(0-1)：";
            isSpell.mValueType = ValueType.IsSpell;

            curCount++;
            InputeItemInfo ntSmallHandType = GetOne(curCount);
            ntSmallHandType.mtxtName.text = "小手指类型(0-4)：";
            ntSmallHandType.mValueType = ValueType.SmallHandType;

            curCount++;
            InputeItemInfo smallHandX = GetOne(curCount);
            smallHandX.mtxtName.text = "SmallHand PosX：";
            smallHandX.mValueType = ValueType.SmallHandPosX;
            curCount++;
            InputeItemInfo smallHandY = GetOne(curCount);
            smallHandY.mtxtName.text = "SmallHand PosY：";
            smallHandY.mValueType = ValueType.SmallHandPosY;

            curCount++;
            InputeItemInfo ntBigHandType = GetOne(curCount);
            ntBigHandType.mtxtName.text = "大手指类型(0-4):";
            ntBigHandType.mValueType = ValueType.BigHandType;

            curCount++;
            InputeItemInfo bigHandX = GetOne(curCount);
            bigHandX.mtxtName.text = "BigHand PosX：";
            bigHandX.mValueType = ValueType.BigHandPosX;
            curCount++;
            InputeItemInfo bigHandY = GetOne(curCount);
            bigHandY.mtxtName.text = "BigHand PosY：";
            bigHandY.mValueType = ValueType.BigHandPosY;

            curCount++;
            InputeItemInfo highLightWidth = GetOne(curCount);
            highLightWidth.mtxtName.text = "高亮框Width（如果需要）：";
            highLightWidth.mValueType = ValueType.HighLightWidth;
            curCount++;
            InputeItemInfo highLightHeigh = GetOne(curCount);
            highLightHeigh.mtxtName.text = "高亮框Height（如果需要）：";
            highLightHeigh.mValueType = ValueType.HighLightHeigh;

            curCount++;
            InputeItemInfo isFinished = GetOne(curCount);
            isFinished.mtxtName.text = "强制引导的最后一步：";
            isFinished.mValueType = ValueType.IsFinished;

            curCount++;
            InputeItemInfo isConverMask = GetOne(curCount);
            isConverMask.mtxtName.text = "是否强制引导：";
            isConverMask.mValueType = ValueType.IsConverMask;

            curCount++;
            InputeItemInfo chapterId = GetOne(curCount);
            chapterId.mtxtName.text = "章节ID：";
            chapterId.mValueType = ValueType.ChapterId;
            curCount++;
            InputeItemInfo turnId = GetOne(curCount);
            turnId.mtxtName.text = "回合 ID：";
            turnId.mValueType = ValueType.TurnId;

            curCount++;
            InputeItemInfo gapTime = GetOne(curCount);
            gapTime.mtxtName.text = "间隔延迟时间：";
            gapTime.mValueType = ValueType.GapTime;

            curCount++;
            InputeItemInfo rotationX = GetOne(curCount);
            rotationX.mtxtName.text = "旋转X：";
            rotationX.mValueType = ValueType.RotiaionX;

            curCount++;
            InputeItemInfo rotationY = GetOne(curCount);
            rotationY.mtxtName.text = "旋转Y：";
            rotationY.mValueType = ValueType.RotationY;

            // The grid lays out the newly parented rows first. Resetting the scroll view
            // afterwards moves it back to the start of the grid.
            this.mGrid.Reposition();

            mScrollView.ResetPosition();


        }

        /// <summary>
        /// Gives the same record to every row, and each row then shows its own field according to
        /// its mValueType. Calling this before InitUI has set the value types would make every row
        /// show page_type_id.
        /// </summary>
        void IntiTutorialData(ZenvalorTutorialData data)
        {
            for (int i = 0; i < this.mInputList.Count; i++)
            {
                this.mInputList[i].SetInputData(data);
            }
        }

        /// <summary>
        /// Asks the tutorial manager singleton to clear the last tutorials. OnStartTuroial also
        /// calls this before triggering a new one.
        /// </summary>
        void OnStop()
        {
            NtTutorialMgr.Instance.ClearLastTutorials();
        }

        /// <summary>
        /// Looks up mcurTutorialId. If it is not found, nothing happens, not even OnStop. If it is
        /// found, the running tutorial is cleared first. In single mode, the record is sent on its
        /// own as a one-item list. Otherwise its page tutorial is triggered by page id.
        /// </summary>
        void OnStartTuroial(bool isSingleTutorial = true)
        {
            if (Data.Master.ZenvalorTutorialDic != null)
            {
                if (Data.Master.ZenvalorTutorialDic.ContainsKey(this.mcurTutorialId))
                {

                    ZenvalorTutorialData data = Data.Master.ZenvalorTutorialDic[this.mcurTutorialId];

                    OnStop();

                    if (isSingleTutorial)
                    {
                        List<ZenvalorTutorialData> datalist = new List<ZenvalorTutorialData>();
                        datalist.Add(data);
                        // The event carries the one-record list and null for its MonoBehaviour
                        // argument.
                        EventDispatcher.TriggerEvent<List<ZenvalorTutorialData>, MonoBehaviour>(EventName.TutorialEventGUIEditor, datalist, null);
                    }
                    else
                    {
                        // A page_type_id of 0 means the record has no page. The forced button then
                        // only clears the running tutorial, and the cast to NtTutorialPageId is
                        // skipped.
                        if (data.page_type_id != 0)
                        {
                            // trigger page tutorial
                            EventDispatcher.TriggerEvent<NtTutorialPageId, MonoBehaviour>(EventName.TutorialEventGUIPageEditor, (NtTutorialPageId)data.page_type_id, null);
                        }
                    }
                   
                }
            }
        }
    }
}
