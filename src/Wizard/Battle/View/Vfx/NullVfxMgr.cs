/*
 * A VfxMgr whose Update and Cancel do nothing and whose immediate registration drops effects, so
 * nothing it receives is ever played.
 */
using Cute;

namespace Wizard.Battle.View.Vfx
{
    public class NullVfxMgr : VfxMgr
    {
        private static NullVfxMgr _instance;

        public static NullVfxMgr GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NullVfxMgr();
            }
            return _instance;
        }

        private NullVfxMgr()
        { }

        public override void Update(float dt)
        {
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Always true, so code that waits for effects to finish goes on at once.
        /// </summary>
        public override bool IsEnd { get { return true; } }

        public override void RegisterImmediateVfx<T>(T vfx) { }
    }
}
