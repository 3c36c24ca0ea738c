// Stand-in for the Spine skeletal animation runtime: the skeleton component and its skins as plain state; nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SkeletonData
    {
        private readonly List<Skin> _skins = new List<Skin>();

        public List<Skin> Skins
        {
            get { return _skins; }
        }

        internal Skin FindSkin(string skinName)
        {
            return _skins.Find(s => s.Name == skinName);
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }

        public Skin Skin { get; private set; }

        internal float Time { get; private set; }

        /// <summary>Puts on the skin of that name; a name the data lacks is added to it, as no skeleton file is read.</summary>
        public void SetSkin(string skinName)
        {
            Skin skin = Data.FindSkin(skinName);
            if (skin == null)
            {
                skin = new Skin(skinName);
                Data.Skins.Add(skin);
            }
            Skin = skin;
        }

        /// <summary>Resets every slot to the setup pose; the slots hold no state here.</summary>
        public void SetSlotsToSetupPose()
        {
        }

        public void Update(float delta)
        {
            Time += delta;
        }
    }
}

namespace Spine.Unity
{
    /// <summary>The skeleton component driven by an animator.</summary>
    public class SkeletonMecanim : UnityEngine.MonoBehaviour
    {
        private Skeleton _skeleton;

        public Skeleton skeleton
        {
            get
            {
                if (_skeleton == null)
                {
                    _skeleton = new Skeleton(new SkeletonData());
                }
                return _skeleton;
            }
        }
    }
}
