using System.Collections;

namespace Cute
{
    /// <summary>
    /// A counting semaphore for coroutines: at most count holders at once; Wait yields frames
    /// until a place is free.
    /// </summary>
    public class LeanSemaphore
    {
        private int _count;

        public LeanSemaphore(int count)
        {
            _count = count;
        }

        public int CurrentCount
        {
            get { return _count; }
        }

        public bool TryWait()
        {
            if (_count <= 0)
            {
                return false;
            }
            _count--;
            return true;
        }

        public IEnumerator Wait()
        {
            while (!TryWait())
            {
                yield return null;
            }
        }

        public void Release()
        {
            _count++;
        }
    }
}
