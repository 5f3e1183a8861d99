/*
 * Holds one segment of cell text with its font scale factor and alignment tag.
 */
using System.Drawing;

namespace PrintEngine.Controls
{
    struct BlockText
    {
        internal string text;
        internal float sizeModife;
        internal StringAlignment positionModife;
    }
}
