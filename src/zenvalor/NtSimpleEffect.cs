/*
 * Draws a column of status icons over a battle card. InitBuff or InitProtectionBuff must run
 * first: they clone a cached prefab under the card, set its panel depth and layer, and configure
 * the grid that holds the icons and the hidden sprite template. AddBuff then clones that template
 * for each effect type listed in NtSimpleEffectConstant, keyed in mBuffDict so a type appears at
 * most once, and StopBuff destroys and drops it; both re-lay out the grid afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
    public class NtSimpleEffect : MonoBehaviour
    {
        UIGrid mGrid;
        GameObject mCardObj;
        /// <summary>
        /// One entry per effect type currently created; AddBuff and StopBuff keep it in step with
        /// the icons under mGrid.
        /// </summary>
        private Dictionary<EffectMgr.EffectType, NtSimpleEffectBuffInfo> mBuffDict = new Dictionary<EffectMgr.EffectType, NtSimpleEffectBuffInfo>();
        /// <summary>
        /// Icon size in pixels, used both for each grid cell and for each icon's width and height.
        /// </summary>
        int defaultIconSizeX = 60;
        int defaultIconSizeY = 60;

        GameObject mNtSimpleEffectObj;
        UIPanel mPanel;

        /// <summary>
        /// Loaded on this component's first LoadPrefab call and reused for later clones.
        /// </summary>
        GameObject mOrigialPrefab;
        GameObject mOringalSprite;

        /// <summary>
        /// The loaded prefab is set inactive, so every clone starts inactive and the Init methods
        /// activate it explicitly after setup.
        /// </summary>
        GameObject LoadPrefab()
        {
            if (mOrigialPrefab == null)
            {
                mOrigialPrefab = Resources.Load("Prefab/CardDeco/NtSimpleEffectPrefab") as GameObject;
                UIManager.GetInstance().AttachAtlas(mOrigialPrefab, true);
                mOrigialPrefab.SetActive(false);
            }
            return GameObject.Instantiate(mOrigialPrefab) as GameObject;
        }

        /// <summary>
        /// Falls back to the prefab's template only if no Init method has set one; the Init methods
        /// point it at the template inside this instance's clone.
        /// </summary>
        GameObject GetSpriteObj()
        {
            if (mOringalSprite == null)
            {
                mOringalSprite = mOrigialPrefab.transform.Find("originalSprite").gameObject;
                mOringalSprite.SetActive(false);
            }
            return GameObject.Instantiate(mOringalSprite) as GameObject;
        }

        public void InitBuff(GameObject cardObj)
        {
            mCardObj = cardObj;

            GameObject mNtSimpleEffect = LoadPrefab();
            mNtSimpleEffect.transform.parent = mCardObj.transform;
            Vector3 cardscale = mCardObj.transform.localScale;
            // Divides out the card's scale so the icons keep their own size: a card scaled (2, 2,
            // 1) gives (0.5, 0.5, 1); a zero scale component would give infinity.
            mNtSimpleEffect.transform.localScale = new Vector3(1f / cardscale.x, 1f / cardscale.y, 1f / cardscale.z);
            mNtSimpleEffect.transform.localPosition = new Vector3(0f, 0f, -1);
            mNtSimpleEffect.transform.localEulerAngles = Vector3.zero;

            mNtSimpleEffectObj = mNtSimpleEffect;

            mPanel = mNtSimpleEffectObj.GetComponent<UIPanel>();
            // Fixed values; InitProtectionBuff uses depth 2001 instead and keeps the prefab's
            // sorting order.
            mPanel.depth = 2000;
            mPanel.sortingOrder = 20;

            // Only the root gets the Battle layer here; each icon sets its own layer when created.
            mNtSimpleEffectObj.layer = LayerMask.NameToLayer("Battle");

            mNtSimpleEffectObj.SetActive(true);

            GameObject mGender = mNtSimpleEffect.transform.Find("grid").gameObject;
            mGender.transform.parent = mNtSimpleEffectObj.transform;
            // Grid origin at (-77, -26) in overlay space; with the bottom-left pivot set below,
            // cells are laid out from there.
            mGender.transform.localPosition = new Vector3(-77, -26, 0);
            mGender.transform.localScale = Vector3.one;
            mGender.transform.localEulerAngles = Vector3.zero;

            mGrid = mGender.GetComponent<UIGrid>();
            mGrid.cellHeight = defaultIconSizeX;
            mGrid.cellWidth = defaultIconSizeY;
            // One item per line, so each icon starts a new line of the grid.
            mGrid.maxPerLine = 1;
            mGrid.pivot = UIWidget.Pivot.BottomLeft;

            // Template taken from this clone and hidden, so GetSpriteObj copies it instead of
            // reading the prefab asset.
            mOringalSprite = mNtSimpleEffect.transform.Find("originalSprite").gameObject;
            mOringalSprite.SetActive(false);
        }

        /// <summary>
        /// Same setup as InitBuff, but with a fixed small scale and offset instead of the card's
        /// inverse scale, depth 2001, and the grid left at its prefab position.
        /// </summary>
        public void InitProtectionBuff(GameObject cardObj)
        {
            mCardObj = cardObj;

            GameObject mNtSimpleEffect = LoadPrefab();
            mNtSimpleEffect.transform.parent = mCardObj.transform;
            mNtSimpleEffect.transform.localScale = new Vector3(0.017f, 0.017f, 1);
            mNtSimpleEffect.transform.localPosition = new Vector3(0, -0.06f, 0.5f);
            mNtSimpleEffect.transform.localEulerAngles = Vector3.zero;

            mNtSimpleEffectObj = mNtSimpleEffect;

            mPanel = mNtSimpleEffectObj.GetComponent<UIPanel>();
            mPanel.depth = 2001;

            mNtSimpleEffectObj.layer = LayerMask.NameToLayer("Battle");

            mNtSimpleEffectObj.SetActive(true);

            GameObject mGender = mNtSimpleEffect.transform.Find("grid").gameObject;
            mGender.transform.parent = mNtSimpleEffectObj.transform;
            mGender.transform.localScale = Vector3.one;
            mGender.transform.localEulerAngles = Vector3.zero;

            mGrid = mGender.GetComponent<UIGrid>();
            mGrid.cellHeight = defaultIconSizeX;
            mGrid.cellWidth = defaultIconSizeY;
            mGrid.maxPerLine = 1;
            mGrid.pivot = UIWidget.Pivot.BottomLeft;

            mOringalSprite = mNtSimpleEffect.transform.Find("originalSprite").gameObject;
            mOringalSprite.SetActive(false);
        }

        /// <summary>
        /// Tints an existing icon only; an absent type or a missing sprite is ignored.
        /// </summary>
        public void ChangeProtectBuffColor(EffectMgr.EffectType type, Color col)
        {
            if (mBuffDict.ContainsKey(type))
            {
                if (mBuffDict[type].mSpite != null)
                {
                    mBuffDict[type].mSpite.color = col;
                }

            }
        }

        /// <summary>
        /// Like AddChild, but hides the icon's background instead of resizing it.
        /// </summary>
        void AddProtectionChild(EffectMgr.EffectType type)
        {
            NtSimpleEffectBuffInfo info = new NtSimpleEffectBuffInfo();

            GameObject mInGameTips = GetSpriteObj();
            UISprite mGameTipsSkill = mInGameTips.GetComponent<UISprite>();

            mGameTipsSkill.gameObject.layer = LayerMask.NameToLayer("Battle");
            mGameTipsSkill.width = defaultIconSizeX;
            mGameTipsSkill.height = defaultIconSizeY;

            mGameTipsSkill.spriteName = NtSimpleEffectConstant.mSimpleEffectDict[type];

            mGameTipsSkill.depth = 40;

            //宝物栏-状态球的起点改为(0,0)后，在战斗内将因为sortingOrder不对而被遮住.故将背景关闭.
            {
                Transform bgXtf = mInGameTips.transform.Find("bg");
                if (bgXtf != null)
                {
                    bgXtf.gameObject.SetActive(false);
                }
            }

            info.mSpite = mGameTipsSkill;
            info.mSpriteObj = mInGameTips;

            info.mEffectType = type;

            mInGameTips.transform.parent = mGrid.transform;
            mInGameTips.transform.localScale = Vector3.one;
            mInGameTips.transform.localPosition = Vector3.zero;
            mInGameTips.transform.localEulerAngles = Vector3.zero;
            mInGameTips.SetActive(true);

            mBuffDict[type] = info;
        }

        /// <summary>
        /// The sprite table doubles as the list of supported types.
        /// </summary>
        static public bool isBuff(EffectMgr.EffectType type)
        {
            return NtSimpleEffectConstant.mSimpleEffectDict.ContainsKey(type);
        }

        void AddChild(EffectMgr.EffectType type)
        {
            NtSimpleEffectBuffInfo info = new NtSimpleEffectBuffInfo();

            GameObject mInGameTips = GetSpriteObj();
            UISprite mGameTipsSkill = mInGameTips.GetComponent<UISprite>();

            mGameTipsSkill.gameObject.layer = LayerMask.NameToLayer("Battle");
            mGameTipsSkill.width = defaultIconSizeX;
            mGameTipsSkill.height = defaultIconSizeY;
            // The lookup needs the key to be in mSimpleEffectDict; AddBuff's isBuff check ensures
            // that before this runs.
            mGameTipsSkill.spriteName = NtSimpleEffectConstant.mSimpleEffectDict[type];
            mGameTipsSkill.depth = 40;

            Transform bgtf = mInGameTips.transform.Find("bg");
            if (bgtf != null)
            {
                UISprite bgs = bgtf.GetComponent<UISprite>();
                if (bgs != null)
                {
                    // The background is kept 4 pixels smaller than the icon, 56 by 56 with the
                    // defaults.
                    bgs.width = defaultIconSizeX - 4;
                    bgs.height = defaultIconSizeY - 4;
                }
            }

            info.mSpite = mGameTipsSkill;
            info.mSpriteObj = mInGameTips;

            info.mEffectType = type;

            // Parented under the grid so Reposition can place it; its position is reset here and
            // left to the grid.
            mInGameTips.transform.parent = mGrid.transform;
            mInGameTips.transform.localScale = Vector3.one;
            mInGameTips.transform.localPosition = Vector3.zero;
            mInGameTips.transform.localEulerAngles = Vector3.zero;
            mInGameTips.SetActive(true);

            mBuffDict[type] = info;

        }

        /// <summary>
        /// Ignores unsupported types. A type that already has an icon is shown again rather than
        /// duplicated, and STT_LOOP_PROTECTION_2 gets the background-less icon.
        /// </summary>
        public void AddBuff(EffectMgr.EffectType type, GameObject cardObj)
        {
            if (!NtSimpleEffect.isBuff(type))
            {
                return;
            }
            if (!mBuffDict.ContainsKey(type))
            {
                if (type == EffectMgr.EffectType.STT_LOOP_PROTECTION_2)
                {
                    AddProtectionChild(type);
                }
                else
                {
                    AddChild(type);
                }


            }
            else
            {
                mBuffDict[type].Show(true);
            }

            // Re-layout runs on every accepted call, including when the icon already existed.
            mGrid.Reposition();
        }

        /// <summary>
        /// Destroys the icon immediately and removes its entry, so the Reposition that follows no
        /// longer counts it; unknown types do nothing.
        /// </summary>
        public void StopBuff(EffectMgr.EffectType type, GameObject cardObj)
        {
            if (mBuffDict.ContainsKey(type))
            {
                mBuffDict[type].Clear();
                mBuffDict.Remove(type);
                mGrid.Reposition();
            }
        }
    }
}
