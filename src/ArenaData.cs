public class ArenaData
{
}
