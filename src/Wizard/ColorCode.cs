/*
 * Loads a colon-separated master text asset into a static table from color ids to Unity colors,
 * and looks colors up in it. Until BuildData has run, Get returns red for every id.
 */
using Rehash;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public static class ColorCode
    {
        public const string MASTER_NAME = "color_code";

        private const char INFO_DELIMITER = ':';

        private static Dictionary<eColorCodeId, UnityEngine.Color> _colorCodeDic = new Dictionary<eColorCodeId, UnityEngine.Color>();

        public static void BuildData()
        {
            //  外部データの取得
            var list = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(MASTER_NAME, Cute.ResourcesManager.AssetLoadPathType.MasterEtc, true), true, false) as TextAsset;
            // Trim drops the trailing newline so no empty last row is parsed, and removing
            // carriage returns handles CRLF files, so "A:#FF0000\r\nB:#00FF00\r\n" yields two
            // rows.
            var textList = list.text.Trim().Replace("\r", "").Split('\n');

            // データのコロン区切りを解析して、行単位で辞書に格納する
            foreach (var t in textList)
            {
                var texts = t.Split(INFO_DELIMITER);

                // When parsing fails, id keeps its default enum value, so that row is stored under
                // that entry.
                Enum.TryParse(texts[0], out eColorCodeId id);
                ColorUtility.TryParseHtmlString(texts[1], out var color);

                // The indexer overwrites, so a later row with the same id replaces an earlier one.
                _colorCodeDic[id] = color;
            }
        }

        public static UnityEngine.Color Get(eColorCodeId id)
        {
            if (_colorCodeDic.TryGetValue(id, out var color))
            {
                return color;
            }
            else
            {
                return UnityEngine.Color.red;
            }
        }
    }
}
