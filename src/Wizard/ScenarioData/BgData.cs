/*
 * Holds the three sprites of a scenario background (back, front and filter), assigned only by the
 * constructor and read-only outside the class.
 */
using UnityEngine;

namespace Wizard.ScenarioData
{
    public class BgData
    {
        public Sprite BackSprite
        {
            get;
            private set;
        }

        public Sprite FrontSprite
        {
            get;
            private set;
        }

        public Sprite FilterSprite
        {
            get;
            private set;
        }

        public BgData(Sprite backSprite, Sprite frontSprite, Sprite filterSprite)
        {
            BackSprite = backSprite;
            FrontSprite = frontSprite;
            FilterSprite = filterSprite;
        }
    }
}
