/*
 * A page that carries no value: it has no value type or object, and taking a value from another
 * page always succeeds without copying anything. Two such pages hold the same value exactly when
 * they share a runtime type. The constructors pass their arguments to the base page.
 */
using System;
using System.Windows.Forms;

namespace PageTypeDefinition
{
    [Serializable]
    public class info_pagetyp : Page
    {
        public override Type ValueType
        {
            get
            {
                return null;
            }

        }

        public override object ObjectValue
        {
            get
            {
                return null;
            }
        }

        public override Boolean takeValueFrom(Page other)
        {
            bool thatResult = true;

            return thatResult;
        }
        public override bool copyValueFrom(Page other)
        {
            return takeValueFrom(other);
        }

        public override bool hasSameValue(Page other)
        {
            bool thatResult = false;

            try
            {
                // A null argument gives false, and a subclass instance compared with a plain info
                // page also gives false, because the exact types must match.
                if (other != null && GetType().Equals(other.GetType()))
                {
                    thatResult = true;
                }
            }
            catch (Exception exception)
            {
                // Shows the exception in a message box and returns false.
                System.Windows.Forms.MessageBox.Show(exception.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return thatResult;
        }

	public override bool SetInfoPage()
	{
                return base.SetInfoPage(this);
	}

        public info_pagetyp()
            : base()
        {
        }

        public info_pagetyp(nummer_pagetyp other)
            : base(other)
        {
        }

        public info_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
        }
    }
}
