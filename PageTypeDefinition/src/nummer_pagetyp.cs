/*
 * Index page that also reads a unit from the M-Bus data; the base constructor parses the limits
 * and the value first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace PageTypeDefinition
{
	[Serializable()]
	public class nummer_pagetyp : index_pagetyp
	{
		public override string ToString()
		{
			return string.Concat(base.ToString(), 
				"\nLower limit:\t", LowerLimit.ToString(),
				"\nUpper limit:\t", UpperLimit.ToString(),
				"\nValue:\t", Value.ToString()
				);
		}

		public nummer_pagetyp() : base()
		{
		}
		public nummer_pagetyp(byte[] dataMBus) : base(dataMBus)
		{
			List<byte[]> list = splitArray(dataMBus, (byte)';');
			// Field 9 holds the unit, so at least ten fields are required, and "°/o" in it is
			// shown as "%".
			if (6 + 4 <= list.Count)
			{
				Unit = Encoding.Default.GetString(list[6 + 3]).Replace("°/o", "%");
			}
			else
			{
				throw new Exception(string.Concat("nummer_pagetyp: Zu wenige Parameter:\n",
					Encoding.Default.GetString(dataMBus), "\n\n"));
			}
		}
		
		public override Type ValueType { get { return typeof(int); } }

		public override object ObjectValue { get { return Value; } }
	}
}
