using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Moves to the screen a transition key names (banners, gift and ticket buttons). The
	/// transition data goes to the screen as its scene parameter, with Status as the screen's
	/// own value (a series, a pack, a page).
	/// </summary>
	public static class SceneTransition
	{
		private static readonly Dictionary<string, UIManager.ViewScene> Scenes = new Dictionary<string, UIManager.ViewScene>
		{
			{ "2pick", UIManager.ViewScene.TwoPick },
			{ "colosseum", UIManager.ViewScene.Colosseum },
			{ "card_pack", UIManager.ViewScene.Gacha },
			{ "deck_pack", UIManager.ViewScene.BuildDeckPurchasePage },
			{ "leader_skin", UIManager.ViewScene.ClassSkinPurchasePage },
			{ "sleeve", UIManager.ViewScene.CardSleevePurchasePage },
			{ "trade", UIManager.ViewScene.TradePage },
			{ "mission", UIManager.ViewScene.Mission },
			{ "mail", UIManager.ViewScene.Mail },
			{ "story", UIManager.ViewScene.StorySelectPage },
			{ "rank_match", UIManager.ViewScene.RankMatch },
		};

		public class TransitionData
		{
			public string Key { get; private set; }
			public UIManager.ViewScene Scene { get; private set; }
			public int? Status { get; set; }

			public TransitionData(string key)
			{
				Key = key;
				UIManager.ViewScene scene;
				Scene = key != null && Scenes.TryGetValue(key, out scene) ? scene : UIManager.ViewScene.None;
			}

			public static bool HasTransitionData(string key)
			{
				return key != null && Scenes.ContainsKey(key);
			}
		}

		/// <summary>
		/// Changes to the data's screen; onFinish runs once it has opened.
		/// </summary>
		public static void ChangeScene(TransitionData data, Action onFinish = null)
		{
			if (data == null || data.Scene == UIManager.ViewScene.None)
			{
				return;
			}
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			param.OnFinishChangeView = onFinish;
			UIManager.GetInstance().ChangeViewScene(data.Scene, param, data);
		}
	}
}
