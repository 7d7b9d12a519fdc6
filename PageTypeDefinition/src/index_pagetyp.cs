/*
 * Integer page with lower and upper limits: the M-Bus constructor reads the limits and the value
 * from semicolon-separated fields, and every write to a limit or to the value clamps the stored
 * value into range. Text input goes through extractNumber, validValue and FromString, which strip
 * non-digit characters and clamp, while copies between pages go through takeValueFrom. Errors in
 * these helpers are shown in a message box and answered with a fallback result rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace PageTypeDefinition
{
	[Serializable()]
	public class index_pagetyp : Page
	{
		private int _intLowerLimit;
		private int _intUpperLimit;
		private int _intValue;

		public index_pagetyp() : base()
		{
		}
		public index_pagetyp(byte[] dataMBus) : base(dataMBus)
		{
			List<byte[]> list = splitArray(dataMBus, (byte)';');
			// Fields 6, 7 and 8 hold the lower limit, upper limit and value; fewer than nine
			// fields throws, and non-numeric text makes int.Parse throw. Order matters: for fields
			// "10;20;5", setting LowerLimit first clamps the still-zero value to 10, and the value
			// 5 is then clamped up to 10.
			if (6 + 3 <= list.Count)
			{
				LowerLimit = int.Parse(Encoding.Default.GetString(list[6 + 0]));
				UpperLimit = int.Parse(Encoding.Default.GetString(list[6 + 1]));
				Value = int.Parse(Encoding.Default.GetString(list[6 + 2]));
			}
			else
			{
				throw new Exception(string.Concat("index_pagetyp: Zu wenige Parameter:\n",
					Encoding.Default.GetString(dataMBus), "\n\n"));
			}
		}

		public virtual int LowerLimit
		{
			get { return _intLowerLimit; }
			// Re-assigning the value re-clamps it to the new limits.
			set
			{
				_intLowerLimit = value;
				Value = _intValue;
			}
		}
		public virtual int UpperLimit
		{
			get { return _intUpperLimit; }
			set
			{
				_intUpperLimit = value;
				Value = _intValue;
			}
		}
		public virtual int Value
		{
			get
			{
				// A stored value outside the limits, e.g. when LowerLimit exceeds UpperLimit, is
				// reset to LowerLimit rather than to the nearest bound.
				if ((UpperLimit < _intValue) || (_intValue < LowerLimit))
				{
					_intValue = LowerLimit;
				}
				return _intValue;
			}
			// Clamping example with limits 0..100: -5 stores 0 and 250 stores 100; LowerLimit is
			// tested first.
			set
			{
				if (value < LowerLimit)
				{
					_intValue = LowerLimit;
				}
				else
				{
					if (UpperLimit < value)
					{
						_intValue = UpperLimit;
					}
					else
					{
						_intValue = value;
					}
				}
			}
		}

		public override string ToString()
		{
			return string.Concat(base.ToString(), 
				"\nLower limit:\t", LowerLimit.ToString(),
				"\nUpper limit:\t", UpperLimit.ToString(),
				"\nValue:\t", Value.ToString()
				);
		}

		public override string getMBusData()
		{
			return Value.ToString() + ";";
		}

		public override Type ValueType { get { return typeof(int); } }

		public override object ObjectValue { get { return Value; } }

		/// <summary>
		/// The exact same runtime type is required, so an index_pagetyp and a nummer_pagetyp do not
		/// copy to each other, while hasSameValue accepts any index_pagetyp; the copied value is
		/// clamped to this page's limits.
		/// </summary>
		public override bool takeValueFrom(Page other)
		{
			bool bResult = false;
			try
			{
				if (null != other && GetType().Equals(other.GetType()))
				{
					index_pagetyp opponent = (index_pagetyp)other;
					Value = opponent.Value;
					bResult = true;
				}
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return bResult;
		}
		public override bool copyValueFrom(Page other)
		{
			return takeValueFrom(other);
		}
		public override bool hasSameValue(Page other)
		{
			bool bResult = false;
			try
			{
				if (null != other && other is index_pagetyp)
				{
					index_pagetyp opponent = (index_pagetyp)other;
					bResult = (Value == opponent.Value);
				}
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return bResult;
		}

		/// <summary>
		/// Returns -1 after showing the error when the text has no digits or overflows int; a minus
		/// sign is stripped too, so "-5 kg" reads as 5 before clamping.
		/// </summary>
		public int FromString(string text)
		{
			int result = -1;
			try
			{
				result = validValue(int.Parse(extractNumber(text)));
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return result;
		}
		/// <summary>
		/// True only when the digits already lie within the limits: with limits 0..10, "7" passes
		/// and "15" fails because FromString clamps it to 10.
		/// </summary>
		public bool isValid(string text)
		{
			bool bResult = false;
			try
			{
				int testValue = -1;
				string number = extractNumber(text);
				if (int.TryParse(number, out testValue))
				{
					bResult = (testValue == FromString(number));
				}
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return bResult;
		}
		private string extractNumber(string text)
		{
			string result = null;
			try
			{
				result = text;
				for (int i = 0; i < result.Length; ++i)
				{
					// Decrementing i after Remove keeps the index on the character that moved into
					// position i.
					if (('0' > result[i]) || ('9' < result[i])) result = result.Remove(i--, 1);
				}
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return result;
		}
		private int validValue(int value)
		{
			int result = -1;
			try
			{
				result = value < LowerLimit ? LowerLimit : ((UpperLimit < value) ? UpperLimit : value);
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return result;
		}
		private string getValidNumber(string text)
		{
			string result = text;
			try
			{
				// Empty text maps to "0" without clamping.
				if (0 == result.Length)
					result = "0";
				else
					result = FromString(text).ToString();
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show((e.ToString()), "Exception caught",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
			return result;
		}

	}
}
