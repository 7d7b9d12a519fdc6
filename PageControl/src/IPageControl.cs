/*
 * Contract for page controls: open an editor at a point, and get or set an identifier.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PageControl
{
    public interface IPageControl
    {
        void openEditControl(Point pntLocation);
        void setIdentifier(String value);
        String getIdentifier();
    }
}
