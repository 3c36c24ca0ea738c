public class ArenaColosseum
{
}
