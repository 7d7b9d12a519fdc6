/*
 * Holds a square matrix of article-number pairs that is loaded from and saved to a
 * semicolon-separated file, and uses it to decide whether an article may join those already
 * installed. Load reads the header and the upper triangle and mirrors the lower half; Save writes
 * the same shape back. SortArticles groups articles by kind so that
 * NoArticleInThatCategorySelected can refuse a second article of the same kind. Public methods
 * catch their exceptions, return false and keep the text in LastErrorMessage; refusals in CanAdd
 * also go to the ShowMessageEvent callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroRio;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using PageTypeDefinition;

namespace SolraRo
{
	public class Combination
	{
		private string m_FileName = "";
		private string m_LastError;
		public string LastErrorMessage
		{
			get { return m_LastError; }
			private set { m_LastError = value; }
		}

		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}
		/// <summary>
		/// Null until SortArticles runs; keyed first by kind, then by article number.
		/// </summary>
		private Dictionary<
			EnumArticleCategory,
			Dictionary<uint, Article>> m_ArticleCategory = null;

		/// <summary>
		/// When true, CanAdd allows every article without consulting the matrix.
		/// </summary>
		public bool IgnoreCombinationMatrix = false;
		private event DelegateShowMessage ShowMessageEventHandler;

		public delegate void DelegateShowMessage(String message);
		/// <summary>
		/// The setter replaces any earlier handler rather than adding to it.
		/// </summary>
		public DelegateShowMessage ShowMessageEvent { set { ShowMessageEventHandler = value; } }

		public enum EnumArticleCategory
		{
			CategoryUnknown = 0,
			CategoryDevice,
			CategoryVariant,
			CategoryCard,
			CategoryCard1,
			CategoryCard2,
			CategoryMedium,
			CategoryExtra,
			CategoryCalibration,
			CategoryVerification,
		}


		internal void ShowMessage(string message)
		{
			// Nothing is shown when no handler has been set.
			if (null != ShowMessageEventHandler)
			{
				ShowMessageEventHandler(message);
			}
		}

		/// <summary>
		/// The row key is the article being added and the column key an installed article; the
		/// value is how many of that pair may coexist, and 0 forbids the pair.
		/// </summary>
		Dictionary<uint, Dictionary<uint, uint>> m_ArticleMatrix;
		public Dictionary<uint, Dictionary<uint, uint>> ArticleMatrix
		{
			set
			{
				m_ArticleMatrix = value;
			}
			get
			{
				return m_ArticleMatrix;
			}
		}

		public Combination()
		{
			ArticleMatrix = new Dictionary<uint, Dictionary<uint, uint>>();
			m_LastError = "";
		}

		/// <summary>
		/// Returns false when any installed article is in the same group as nr, including nr itself
		/// if it is installed. If nr is in no group, or SortArticles has never run, the result is
		/// true. If nr appears in several groups, the group enumerated last is used.
		/// </summary>
		public bool NoArticleInThatCategorySelected(uint nr, List<uint> installedArticles)
		{
			bool result = true;
			try
			{
				if (null != m_ArticleCategory)
				{
					Dictionary<uint, Article> selectedArticleCategory = null;
					foreach (KeyValuePair<EnumArticleCategory, Dictionary<uint, Article>> pair in m_ArticleCategory)
					{
						if (pair.Value.ContainsKey(nr))
						{
							selectedArticleCategory = pair.Value;
						}
					}

					if (null != selectedArticleCategory)
					{
						foreach (uint nrIA in installedArticles)
						{
							result &= !selectedArticleCategory.ContainsKey(nrIA);
						}
					}
				}
			}
			catch (Exception error)
			{
				LastErrorMessage = String.Format("Error - bool Combination::NoArticleInThatCategorySelected({1})\n{0}\n", error.ToString(), nr);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the groups from scratch on every call. Type tests run device, then card, then
		/// option, so an article that matches more than one lands in the first. Unknown types,
		/// unknown option categories and duplicate numbers stop sorting with false and keep the
		/// groups filled so far; a null list fails the same way.
		/// </summary>
		public bool SortArticles(List<Article> articles)
		{
			bool result = (null != articles);
			try
			{
				m_ArticleCategory = new Dictionary<EnumArticleCategory, 
					Dictionary<uint, Article>>();

				m_ArticleCategory.Add(EnumArticleCategory.CategoryUnknown, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryDevice, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryVariant, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryCard, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryCard1, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryCard2, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryMedium, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryExtra, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryCalibration, new Dictionary<uint, Article>());
				m_ArticleCategory.Add(EnumArticleCategory.CategoryVerification, new Dictionary<uint, Article>());

				Debug.WriteLine("Sorting articles...");
				foreach (Article article in articles)
				{
					this.m_LastError = String.Format("Error while sorting article {0}.", article.Name);
					if (article is ArticleDevice)
					{
						// Dictionary.Add throws on a duplicate device or card number, which ends
						// sorting just like the explicit duplicate check for options.
						m_ArticleCategory[EnumArticleCategory.CategoryDevice].Add(article.Number, article);
						Debug.WriteLine(String.Format("  {0} (ArticleDevice)", article.Name));
					}
					else
						if (article is ArticleCard)
						{
							m_ArticleCategory[EnumArticleCategory.CategoryCard].Add(article.Number, article);
							Debug.WriteLine(String.Format("  {0} (ArticleCard)", article.Name));
						}
						else
							if (article is ArticleOption)
							{
								ArticleOption option = (ArticleOption)article;
								EnumArticleCategory categoryKind = EnumArticleCategory.CategoryUnknown;

								Debug.WriteLine(String.Format("  {0} ({1})", article.Name, option.Category.ToString()));

								// AddOn1 maps to the Extra group and Certification to Calibration;
								// the Card1, Card2 and Unknown groups receive nothing here.
								switch (option.Category)
								{
									case ArticleOption.EnumCategoryOption.Variant:
										categoryKind = EnumArticleCategory.CategoryVariant;
										break;
									case ArticleOption.EnumCategoryOption.Medium:
										categoryKind = EnumArticleCategory.CategoryMedium;
										break;
									case ArticleOption.EnumCategoryOption.AddOn1:
										categoryKind = EnumArticleCategory.CategoryExtra;
										break;
									case ArticleOption.EnumCategoryOption.Certification:
										categoryKind = EnumArticleCategory.CategoryCalibration;
										break;
									case ArticleOption.EnumCategoryOption.Verification:
										categoryKind = EnumArticleCategory.CategoryVerification;
										break;
									default:
										throw new Exception("Unknown Article Category : " + option.Category.ToString());
								}

								if (!m_ArticleCategory[categoryKind].ContainsKey(article.Number))
								{
									m_ArticleCategory[categoryKind].Add(article.Number, article);
								}
								else
								{
									throw new Exception(String.Format("Duplicate Article Number : {0} of kind '{1}'.", article.Number, categoryKind.ToString()));
								}
							}
							else
							{
								throw new Exception("Unknown Article Category!");
							}
				}
			}
			catch (Exception error)
			{
				LastErrorMessage = String.Format("Error - bool Combination::SortArticles(...)\n{0}\n", error.ToString());
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Starts as true only for article 0 or when the matrix is ignored. An empty installed list
		/// always allows the article, and an article with no matrix row is otherwise refused. A
		/// null list fails inside the try and returns false.
		/// </summary>
		public bool CanAdd(uint articleNr, List<uint> installedArticles)
		{
			bool result = (articleNr == 0 || this.IgnoreCombinationMatrix);
			try
			{
				if (1 > installedArticles.Count)
				{
					result = true;
				}
				else
					if (ArticleMatrix.ContainsKey(articleNr) && !this.IgnoreCombinationMatrix)
					{
						// Works on a copy so the counts can be used up per installed article
						// without changing ArticleMatrix.
						Dictionary<uint, Dictionary<uint, uint>> restoreMatrix = new Dictionary<uint, Dictionary<uint, uint>>();

						foreach (KeyValuePair<uint, Dictionary<uint, uint>> lineA in ArticleMatrix)
						{
							Dictionary<uint, uint> restoreColumn = new Dictionary<uint, uint>();

							foreach (KeyValuePair<uint, uint> field in lineA.Value)
							{
								restoreColumn.Add(field.Key, field.Value);
							}

							restoreMatrix.Add(lineA.Key, restoreColumn);
						}

						string message = "";

						result = true;
						// Each installed entry uses up one count from its cell, so repeats add up.
						// With cell [5][7] = 2, article 5 can be added beside [7, 7]; beside [7,
						// 7, 7] the third 7 finds 0 and the article is refused.
						foreach (uint nrIA in installedArticles)
						{
							if (restoreMatrix[articleNr].ContainsKey(nrIA))
							{
								result &= 0 < restoreMatrix[articleNr][nrIA];
								if (result)
								{
									Debug.WriteLine(String.Format("{0} and {1} : OK", articleNr, nrIA));
								}
								else
								{
									Debug.WriteLine(String.Format("{0} and {1} : Forbidden", articleNr, nrIA));
									// The resource text is a format string with {0} as the article
									// being added and {1} as the installed one; the built-in text
									// is used when the resource is missing or empty.
									message = PageTypeDefinition.Resources.Text("txt_CombinationNotAllowed");
									if (string.IsNullOrEmpty(message))
									{
										message = "Can not add article {0}, because article {1} is installed.";
									}
									ShowMessage(message = String.Format(message, articleNr, nrIA));
									Debug.WriteLine(message);
									break;
								}

								if (0 < restoreMatrix[articleNr][nrIA])
								{
									restoreMatrix[articleNr][nrIA]--;
									Debug.Assert(restoreMatrix[articleNr][nrIA] < ArticleMatrix[articleNr][nrIA]);
								}
								else
								{
									Debug.Assert(restoreMatrix[articleNr][nrIA] <= ArticleMatrix[articleNr][nrIA]);
								}
							}
							else
							{
								// Entries of 0 are skipped; any other installed number without a
								// cell raises an error, which is reported as false.
								if (0 < nrIA) // 0 is the default value for _installedArticles[index]
								{
									this.m_LastError = String.Format("Combination missing: {0} and {1}", articleNr, nrIA);
									throw new Exception(LastErrorMessage);
								}
							}
						}
					}
			}
			catch (Exception error)
			{
				LastErrorMessage = String.Format("Error - bool Combination::CanAdd({1:d}, ...)\n{0}\n", error.ToString(), articleNr);
				result = false;
			}

			return result;
		}

		public bool Load()
		{
			return this.Load(m_FileName);
		}

		/// <summary>
		/// The first line of the file lists the article numbers, and each following line holds one
		/// row in header order. Row i is parsed from column i on, and cells left of the diagonal
		/// are copied from the mirror cell already read, so only the upper triangle needs to be
		/// filled. A missing file returns false without setting LastErrorMessage; on any failure
		/// the previous matrix and file name stay.
		/// </summary>
		public bool Load(string fileName)
		{
			bool result = false;
			System.IO.StreamReader sr = null;
			try
			{
				if (System.IO.File.Exists(fileName))
				{
					string line;
					Dictionary<uint, Dictionary<uint, uint>> articleMatrix = new Dictionary<uint, Dictionary<uint, uint>>();
					string[] parts1 = null;

					sr = new System.IO.StreamReader(fileName);

					if (null != (line = sr.ReadLine()))
					{
						parts1 = line.Split(new char[1] { ';' });
						foreach (string part in parts1)
						{
							articleMatrix.Add(UInt32.Parse(part), new Dictionary<uint, uint>());
						}
					}

					// Counts the rows read so far, which marks where the diagonal falls in the
					// current row.
					int lineNumber = 0;

					// now all lines
					foreach (KeyValuePair<uint, Dictionary<uint, uint>> lineA in articleMatrix)
					{
						if (null != (line = sr.ReadLine()))
						{
							string[] parts2 = line.Split(new char[1] { ';' });

							int columnNumber = 0;
							string traceLine = lineA.Key.ToString() + " : ";
							// Relies on the matrix keys enumerating in header order, so that the
							// parts1 and parts2 indices line up with each key.
							foreach (uint lineHeader in articleMatrix.Keys)
							{
								if (columnNumber < lineNumber)
								{
									uint part = UInt32.Parse(parts1[columnNumber++]);
									// With headers 10;20;30, row 30 takes its cells for 10 and 20
									// from rows 10 and 20 and parses only its third field.
									lineA.Value.Add(part, articleMatrix[part][lineA.Key]);
								}
								else
								{
									lineA.Value.Add(lineHeader, UInt32.Parse(parts2[columnNumber++]));
								}
								traceLine += String.Format("{0} [{1}] ", lineHeader, lineA.Value[lineHeader]);
							}
						}
						else
						{
							// Fewer rows than headers fail; extra lines after the last row are
							// ignored.
							throw new Exception("Lines missing in file " + fileName);
						}

						lineNumber++;
					}

					this.ArticleMatrix = articleMatrix;
					this.m_FileName = fileName;
					result = true;
				}
			}
			catch (Exception error)
			{
				this.LastErrorMessage = String.Format("Error - bool Combination::Load({1:d})\n{0}\n", error.ToString(), fileName);
				Debug.WriteLine(this.LastErrorMessage);
				result = false;
			}
			finally
			{
				if (null != sr)
				{
					sr.Close();
				}
			}

			return result;
		}

		public bool Save()
		{
			return this.Save(m_FileName);
		}

		/// <summary>
		/// Writes the layout Load expects: the header, then each row with the cells before the
		/// diagonal left empty, so for three articles the third row is ";;v". Save(fileName) does
		/// not change FileName. It returns false if a row lacks a cell on or right of the diagonal.
		/// </summary>
		public bool Save(string fileName)
		{
			bool result = false;
			System.IO.StreamWriter sw = null;
			try
			{
				sw = new System.IO.StreamWriter(fileName);
				int n = 0;
				int line = 0;
				string lineText = "";
				uint columName;

				foreach (KeyValuePair<uint, Dictionary<uint, uint>> column in ArticleMatrix)
				{
					lineText += (0 < n++ ? String.Format(";{0}", column.Key.ToString()) : column.Key.ToString());
				}
				sw.WriteLine(lineText);

				foreach (KeyValuePair<uint, Dictionary<uint, uint>> lineA in ArticleMatrix)
				{
					n = 0;
					lineText = "";

					foreach (KeyValuePair<uint, Dictionary<uint, uint>> columnB in ArticleMatrix)
					{
						if (n < line)
						{
							if (0 < n)
							{
								lineText += ";";
							}
						}
						else
						{
							columName = columnB.Key;
							lineText += (0 < n ? String.Format(";{0}", lineA.Value[columName].ToString()) : lineA.Value[columName].ToString());
						}
						n++;
					}
					sw.WriteLine(lineText);
					line++;
				}

				sw.Close();
				result = true;
			}
			catch (Exception error)
			{
				LastErrorMessage = String.Format("Error - bool Combination::Save({1:d})\n{0}\n", error.ToString(), fileName);
				result = false;
			}
			finally
			{
				if (null != sw) sw.Close();
			}

			return result;
		}
	}
}
