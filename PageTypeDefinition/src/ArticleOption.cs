/*
 * Option article that sets its type to Option on construction and carries a category whose label
 * Hints reports.
 */
using System;
using System.Collections.Generic;

namespace PageTypeDefinition
{
	[Serializable()]
	public class ArticleOption : Article
	{
		#region Nested Types
		public enum EnumCategoryOption
		{
			invalid = 0,
			Medium = 1,
			Variant = 2,
			AddOn1 = 3,
			Certification = 4,
			Verification = 5,
		}
		#endregion

		#region Members
		private EnumCategoryOption m_Category = EnumCategoryOption.invalid;
		public bool IsExclusive = true;
		#endregion

		public ArticleOption()
		{
			ArticleOption_Constructor();
		}
		/// <summary>
		/// Sets the Option type and can be called from elsewhere in the assembly to reapply it.
		/// </summary>
		internal void ArticleOption_Constructor()
		{
			this.ArticleType = EnumArticleType.Option;
		}

		public EnumCategoryOption Category
		{
			get { return m_Category; }
			set { m_Category = value; }
		}

		/// <summary>
		/// The first entry is Description and the second a fixed category label; invalid or
		/// undefined categories give "Invalid", and an exception appends its text instead of
		/// propagating.
		/// </summary>
		public override List<string> Hints()
		{
			List<string> sourceKeys = new List<string>();
			try
			{
				sourceKeys.Add(Description);
				switch (Category)
				{
					case EnumCategoryOption.AddOn1:
						sourceKeys.Add("AddOn1");
						break;
					case EnumCategoryOption.Verification:
						sourceKeys.Add("Verification");
						break;
					case EnumCategoryOption.Certification:
						sourceKeys.Add("Certification");
						break;
					case EnumCategoryOption.Medium:
						sourceKeys.Add("Medium");
						break;
					case EnumCategoryOption.Variant:
						sourceKeys.Add("Variant");
						break;
					default:
						sourceKeys.Add("Invalid");
						break;
				}
			}
			catch( Exception e )
			{
				sourceKeys.Add(e.ToString());
			}
			return sourceKeys;
		}
	}
}
