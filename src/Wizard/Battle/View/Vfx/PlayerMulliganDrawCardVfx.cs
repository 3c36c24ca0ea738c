/*
 * Flags the drawn mulligan cards as drawn, then lays them out in a row across the screen and plays
 * their draw effects together in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
  public class PlayerMulliganDrawCardVfx : SequentialVfxPlayer
  {
    public PlayerMulliganDrawCardVfx(IEnumerable<BattleCardBase> drawCards)
    {
      // A null list skips the draw flags; CardOpenVfx treats it as empty.
      if (drawCards != null)
      {
        foreach (BattleCardBase drawCard in drawCards)
          drawCard.SetOnDraw(true);
      }
      Register(CardOpenVfx(drawCards));
    }

    protected VfxBase CardOpenVfx(IEnumerable<BattleCardBase> drawCards)
    {
      // xAxis is 90% of the screen aspect ratio; for example, 1920x1080 gives 1.7778 * 0.9 = 1.6.
      float xAxis = (float)Screen.width / (float)Screen.height * 0.9f;
      SequentialVfxPlayer vfx = Create();
      ParallelVfxPlayer parallelVfx = ParallelVfxPlayer.Create();
      List<BattleCardBase> listCards = drawCards != null ? drawCards.ToList() : new List<BattleCardBase>();
      int cardCount = listCards.Count;
      for (int i = 0; i < cardCount; i++)
      {
        // Cards sit at the centers of cardCount equal slots spread over xAxis and centered on 0.
        // With 3 cards and xAxis 1.6, x is -0.533, 0 and 0.533, y is -0.19, and z is -0.85.
        Vector3 pos = new Vector3(xAxis / (float)cardCount * (float)i + xAxis / (float)cardCount * 0.5f - xAxis * 0.5f, (float)cardCount * 0.02f - 0.25f, (float)cardCount * 0.15f - 1.3f);
        parallelVfx.Register(listCards[i].Draw(pos));
      }
      vfx.Register(parallelVfx);
      return vfx;
    }
  }
}
