/*
 * Keeps its object alive across scene loads. In Start it waits until either the boot system or the
 * boot network is registered in Toolbox, and it does nothing further.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine.EventSystems;
using UnityPhoton.Network.Event;
using Wizard.Network;
using Wizard.UI;
using Wizard;

namespace Cute
{

public class GameSystem : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// コルーチンを使用する場合はStartで開始を指示する
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        // システム部の準備を待つ
        while( Cute.Toolbox.BootSystem == null && Cute.Toolbox.BootNetwork == null)
        {
            yield return 0;
        }
    }

    private void OnDestroy()
    {
    }

}

}
