/*
 * An index page whose positions name layers held in a string list. It can be built from another
 * page, copying the common fields and deriving limits from an index or list page. It can also be
 * built from raw semicolon-separated bytes, reusing info_pagetyp's parsing and then reading the
 * names and the selected position. Helpers map the current value to its name and to a zero-based
 * index, and find a channel's position by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;

namespace PageTypeDefinition
{
    [Serializable]
    public class layer_pagetyp : index_pagetyp
    {
        private string[] _strLayerList = null;

        public layer_pagetyp()
            : base()
        {
            PageType = "LAYER_PAGE";
        }

        /// <summary>
        /// Child pages are not copied. A plain index page has its limits and value shifted up by
        /// one, so limits 0..5 with value 2 become 1..6 with value 3. A layer page is copied
        /// unshifted and shares the same name array. A list page gives limits from 0 to its last
        /// identifier and uses its identifiers as the layer list. Any other page leaves the base
        /// limits.
        /// </summary>
        public layer_pagetyp(Page original)
            : base()
        {
            this.Column = original.Column;
            this.Control = original.Control;
            this.CurrentLocklevel = original.CurrentLocklevel;
            this.Identifier = original.Identifier;
            this.Layer = original.Layer;
            this.LayerPage = original.LayerPage;
            this.LockLevel = original.LockLevel;
            this.PageList = null;
            this.Row = original.Row;
            this.Visible = original.Visible;

            this.PageType = "LAYER_PAGE";

            int offset = 1;

            if (original is layer_pagetyp)
            {
                offset = 0;
            }

            if (original is index_pagetyp)
            {
                this.UpperLimit = ((index_pagetyp)original).UpperLimit + offset;
                this.Value = ((index_pagetyp)original).Value + offset;
                this.LowerLimit = ((index_pagetyp)original).LowerLimit + offset;
                this.LayerList = (original as layer_pagetyp)?.LayerList;
            }
            else if (original is list_pagetyp)
            {
                this.UpperLimit = ((list_pagetyp)original).IdentifierList.Length - 1;
                this.Value = ((list_pagetyp)original).Value;
                this.LowerLimit = 0;
                this.LayerList = ((list_pagetyp)original).IdentifierList;
            }
        }

        /// <summary>
        /// Expects at least nine semicolon-separated fields: fields 0 to 5 as for every page, field
        /// 7 the layer names separated by '¢', field 8 a number counted back from the end of that
        /// list.
        /// </summary>
        public layer_pagetyp(byte[] dataMBus)
            : this(new info_pagetyp(dataMBus))
        {
            // The base fields come from the info_pagetyp built by the chained constructor, which
            // sets no limits. The names and the count are decoded with the system default code
            // page.
            PageType = "LAYER_PAGE";

            List<byte[]> parameterList = splitArray(dataMBus, (byte)';');

            if (9 <= parameterList.Count)
            {
                LayerList = Encoding.Default.GetString(parameterList[7]).Split('¢');
                LowerLimit = 0;
                UpperLimit = LayerList.Length - 1;
                // With three names and field 8 equal to 1, Value is 2, the last name; a field of 3
                // gives 0.
                Value = LayerList.Length - int.Parse(Encoding.Default.GetString(parameterList[8]));
                System.Diagnostics.Debug.WriteLine(string.Format("{0}: {1}", Value, LayerIdentifier));
            }
            else
            {
                // Fewer than nine fields throw, so a page is never built from short data.
                throw new Exception("layer_pagetyp: Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
            }
        }


	/// <summary>
	/// Socket_1 and Socket_2 follow -1, so they are 0 and 1.
	/// </summary>
	public enum EnumAssociatedSocket
	{
		Socket_NotInitialized = -2,
		Socket_All = -1,
		Socket_1,
		Socket_2
	}
	public EnumAssociatedSocket SocketRelationship = EnumAssociatedSocket.Socket_NotInitialized;
        
        public string[] LayerList
        {
            set
            {
                _strLayerList = value;
            }
            get
            {
                return _strLayerList;
            }
        }

        [XmlIgnore]
        public int Layers
        {
            get
            {
		// Without names the count comes from the limits, so 1..6 gives 6.
		if (null != LayerList && 0 < LayerList.Length)
		{
			return LayerList.Length;
		}
		else
               		return UpperLimit  - LowerLimit + 1;
            }
        }

        [XmlIgnore]
        public string LayerIdentifier
        {
            get
            {
                // Empty when there are no names or Value is past the end of the list.
                return ((null == _strLayerList || Value >= _strLayerList.Length) ? "" : _strLayerList[Value]);
            }

            set
            {
                // With no list, creates one just long enough for Value, leaving the other entries
                // null; a Value past the end of an existing list is silently ignored.
                if (null == _strLayerList)
                {
                    _strLayerList = new string[Value + 1];
                }

                if (Value < _strLayerList.Length)
                {
                    _strLayerList[Value] = value;
                }
            }
        }

        [XmlIgnore]
        public int IndexZeroBased
        {
            get
            {
                return Value - LowerLimit;
            }

            // Sets Value only when the result stays within UpperLimit: with LowerLimit 1 and
            // UpperLimit 6, an index of 2 gives Value 3 and an index of 6 is ignored.
            set
            {
                int absValue = LowerLimit + value;
                if (absValue <= UpperLimit)
                {
                    Value = absValue;
                }
            }
        }

	/// <summary>
	/// Returns the first position whose name matches exactly, case-sensitively, or -1 when nothing
	/// matches or there is no list.
	/// </summary>
	public int getActiveChannelIndex(string strActiveChannelIdentifier)
	{
		int activeChannelIndex = -1;

		if (null != _strLayerList)
		{
			// Für die korrekte Interpretation der layer_pagetyp-Seiten muss zunächst der gewählte Meßkanal bekannt sein.
			for (int n = 0; n < _strLayerList.Length; n++)
			{
				if (_strLayerList[n] == strActiveChannelIdentifier)
				{
					activeChannelIndex = n;
					break;
				}
			}
		}

		return activeChannelIndex;
	}
    }
}
