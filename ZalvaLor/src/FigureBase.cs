/*
 * An empty class whose only member is a parameterless constructor.
 */
using System.Windows;


namespace ZalvaLor
{
    class FigureBase
    {
        public FigureBase()
        {
        }
    }
}
