/*
 * Creates the undo helper: ToolDefImpl with undo and redo records when UsingRedoUndo is set, and
 * ToolDefNoUnDoReDo otherwise.
 */
namespace ZalvaLor
{
    public class ToolDefFactory
    {
        /// <summary>
        /// Static and shared, so only helpers created after a change use the new setting.
        /// </summary>
        private static bool usingRedoUndo = false;
        internal static ToolDef CreateToolDef()
        {
            if (UsingRedoUndo)
            {
                return new ToolDefImpl();
            }
            else
            { 
                return new ToolDefNoUnDoReDo();
            }
        }

        public static bool UsingRedoUndo { get => usingRedoUndo; set => usingRedoUndo = value; }
    }
}
