/*
 * Keeps an isDisp flag for the recovery display, raising OnDisp when it is created and OnErase
 * when a shown one is erased.
 */
using System;
using Cute;

public class RecoveryToDispChecker
{
    public bool isDisp;

    public event Action OnDisp;
    public event Action OnErase;

    public void EraseDisp()
    {
        // The guard makes a second erase do nothing.
        if (isDisp == true)
        {
            OnErase.Call();
            isDisp = false;
        }
    }

    public void CreateDisp()
    {
        isDisp = true;
        OnDisp.Call();
    }
}
