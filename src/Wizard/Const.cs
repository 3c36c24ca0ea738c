namespace Wizard
{
    public static class Const
    {
        /// <summary>What a task's Parse returns when the call succeeded.</summary>
        public const int FUNCTION_RESULT_TRUE = 1;
    }
}
