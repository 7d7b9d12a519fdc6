/*
 * Base user control implementing the page contract with empty virtual members that subclasses
 * override; until overridden, the setters do nothing and the getters return null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PageControl
{
    public class pagetyp_control : UserControl, IPageControl
    {
        /// <summary>
        /// Nothing in this class assigns it; it is protected so subclasses can store and read it.
        /// </summary>
        protected Point _pntLastMouseDownLocation;

        virtual public void setIdentifier(String value) { }
        virtual public String getIdentifier() { return null; }

        virtual public void setDescription(String value) { }
        virtual public String getDescription() { return null; }

        virtual public void openEditControl(Point pntLocation) { }

        virtual public Image LabelBackground { get; set; }

        /// <summary>
        /// Five colors; index 0 is Black and index 4 is Green.
        /// </summary>
        public Color[] arlLockLevelColor = new Color[]{
                                                Color.Black,
                                                Color.Gray,
                                                Color.OrangeRed,
                                                Color.DeepSkyBlue,
                                                Color.Green,
                                                };

        /// <summary>
        /// Default adds the gap to the parent width, so a width of 100 and a gap of 5 give 105.
        /// </summary>
        virtual public int DimensionX(int parentWidth, int gap)
        {
            return parentWidth + gap;
        }

        virtual public int DimensionY(int parentHeight, int gap)
        {
            return parentHeight + gap;
        }

        public pagetyp_control()
        {
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "pagetyp_control";
            this.Size = new System.Drawing.Size(149, 150);
            this.ResumeLayout(false);

        }
    }
}
