/*
 * HeaderData subclass whose data field holds a PackOpenDetail payload.
 */
using Wizard.Scripts.Network.Data.TaskData.Arena;

public class PackOpen : HeaderData
{
	public PackOpenDetail data;
}
