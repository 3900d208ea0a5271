namespace TorneNex.SymeLix
{
    /// <summary>
    /// Has no state or behaviour; exceptions are wrapped in GarbeLor instead.
    /// </summary>
    class ExceptionHandler
    {
        public ExceptionHandler()
        {
        }
    }
}
