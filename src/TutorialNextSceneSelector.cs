/*
 * Meets the next-scene selector interface for tutorials; Setup and Show do nothing and leave the
 * result screen untouched.
 */
using UnityEngine;

public class TutorialNextSceneSelector : INextSceneSelector
{
    private BattleResultUIController m_battleResultNewControl;

    public TutorialNextSceneSelector(BattleResultUIController battleResultControl)
    {
        m_battleResultNewControl = battleResultControl;
    }

    public void Setup(bool isWin, GameObject gameObject)
    {

    }

    public void Show()
    {

    }
}
