/*
 * Immutable set of background swing parameters: repeat count, cycle time and an X/Y vector, fixed
 * by the constructor and only read afterwards.
 */
namespace Wizard.ScenarioData
{
	public class SwingBgData
	{
	    public int Times
		{
		    get; private set;
		}
	    public float CycleTime
		{
		    get; private set;
		}
	    public float VectorX
		{
		    get; private set;
		}
	    public float VectorY
		{
		    get; private set;
		}
		
	    public SwingBgData( int times, float cycleTime, float vectorX, float vectorY )
	    {
	        Times = times;
	        CycleTime = cycleTime;
	        VectorX = vectorX;
	        VectorY = vectorY;
	    }
	}
}
