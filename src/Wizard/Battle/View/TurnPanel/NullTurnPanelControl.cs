/*
 * A turn panel that does nothing: its methods ignore their arguments, LoadResource returns the
 * shared null effect, and GameObject is null.
 */
namespace Wizard.Battle.View.TurnPanel
{
	public class NullTurnPanelControl : ITurnPanelControl
	{
		public void Initialize (bool isEvoEnableP = true, bool isEvoEnableE = true)
		{
			
		}

		public void StartUI (int turn,int evo, bool isP)
		{
			
		}

		public Vfx.VfxBase LoadResource ()
		{
			return Vfx.NullVfx.GetInstance ();
		}

		/// <summary>
		/// Returns null because this panel has no scene object.
		/// </summary>
		public UnityEngine.GameObject GameObject{ 
			get{ 
				return null;
			} 
		} 

		public bool isEvoEnableP { get ; set; }

		public bool isEvoEnableE { get ; set; }

        public void HideTurnPanel()
        {
        }
    }
}
