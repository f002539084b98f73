/*
 * Holds only an empty Execute method, so it renders and runs nothing.
 */
namespace DRATERIA.Documentation.Components
{
    public class _Imports
    {
        protected void Execute()
        {
        }


    }
}
