namespace Wizard
{
	public static partial class Data
	{
		public class LoadUserTutorial
		{
			// チュートリアルの進み (load の user_tutorial.tutorial_step)
			public enum TutorialStepNt
			{
				START = 1,
				END = 100,
				// 終えずに抜けた (END の後)
				FAILED = 101,
			}
		}
	}
}
