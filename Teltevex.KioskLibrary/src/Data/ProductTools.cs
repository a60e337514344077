/*
 * Caches product databases per address and builds product records from parallel arrays of column
 * names and values. ProductDatabases.Get resolves the page-relative address through
 * PageViewer.GetUrl and returns a shared cached ProductDatabase for the result, emptying the cache
 * the first time it is called on a new day. The Product constructor maps known column names to
 * typed fields. It reads "Atrib" columns as name/value pairs into the Values dictionary and stores
 * any other column under its own name. InFilter and InSearch then test the finished product
 * against filter options and search words, using both the typed fields and that dictionary.
 */
using System;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Security.Policy;
using GUI = Teltevex.Client.GUI;
using Teltevex.KioskLibrary.TouchControls;
using Teltevex.Client;

namespace Teltevex.KioskLibrary.Data
{
	public class ProductDatabases
	{
		/// <summary>
		/// Static cache shared by every caller, keyed by the Uri that PageViewer.GetUrl returns.
		/// </summary>
		private static Dictionary<Uri, ProductDatabase> MyDatabases = new Dictionary<Uri, ProductDatabase>();
		/// <summary>
		/// Starts at DateTime(0), so the first Get on any day is later than this value and resets
		/// the cache and the date.
		/// </summary>
		private static DateTime MyClearedDate = new DateTime(0).Date;

		public static ProductDatabase Get(Uri PageUrl, string Url, string NewType)
		{
			DateTime Today = DateTime.Today;

			// DateTime.Today has no time part, so this test is true only on the first call of each
			// new day; cached databases are then dropped and rebuilt on demand.
			if (MyClearedDate < Today)
			{
				MyDatabases.Clear();
				MyClearedDate = Today;
			}

			Uri Reference = PageViewer.GetUrl(PageUrl, Url);

			if (MyDatabases.ContainsKey(Reference))
			{
				return MyDatabases[Reference];
			}
			else
			{
				// NewType is used only when an entry is created; a later call for the same Uri
				// gets the cached database whatever type it passes.
				ProductDatabase Result = new ProductDatabase(Reference, NewType);
				MyDatabases.Add(Reference, Result);
				return Result;
			}
		}

		public static void Clear()
		{
			MyDatabases.Clear();
		}
	}

	public class Product
	{
		/// <summary>
		/// Holds attribute pairs from "Atrib" columns and any unrecognised columns; InFilter and
		/// InSearch both read it.
		/// </summary>
		private Dictionary<string, string> MyValues = new Dictionary<string, string>();

		private string MyStockCode = null;
		private string MyBrand = null;
		private string MyModel = "";
		private string MySubModel = null;
		private string MyDescription = null;
		private string MyStockDueDate = null;
		private string MyStockDueComment = null;
		private string MyCategory = null;
		private string MySubCategory = null;
		private string MyFulfilmentType = null;
		private string MyEAN = "0000000000000";
		private string MyImageName = null;

		private double MyCostPrice = 0;
		private double MyRetailPrice = 0;
		private double MyVatRate = 0;
		private double MySellingPrice = 0;

		private int MyStockLevel = 0;
		private int MyStockOnOrder = 0;

		private long MyId = 0;
		private bool MySpotlight = false;

		public Product(long NewId, string[] NewNames, string[] NewValues)
		{
			MyId = NewId;

			// Names and values are matched by position, and the loop stops at the shorter array,
			// so surplus entries in either array are ignored.
			for (int Index = 0; Index < NewValues.Length && Index < NewNames.Length; Index++)
			{
				switch (NewNames[Index])
				{
					case "Stock_Code":
					case "Product_Code":
						MyStockCode = NewValues[Index];
						break;
					case "Brand":
						MyBrand = NewValues[Index];
						break;
					case "Model":
						MyModel = NewValues[Index];
						break;
					case "Sub_Model":
						MySubModel = NewValues[Index];
						break;
					case "Description":
						MyDescription = NewValues[Index];
						break;
					case "Stock_Due_Date":
						MyStockDueDate = NewValues[Index];
						break;
					case "Cost_Price":
						// An empty price cell leaves the price at 0 instead of being parsed.
						if (!string.IsNullOrEmpty(NewValues[Index]))
						{
							MyCostPrice = Tools.ToDouble(NewValues[Index]);
						}
						break;
					case "Selling_Price":
						if (!string.IsNullOrEmpty(NewValues[Index]))
						{
							MySellingPrice = Tools.ToDouble(NewValues[Index]);
						}
						break;
					case "Retail_Price":
						if (!string.IsNullOrEmpty(NewValues[Index]))
						{
							MyRetailPrice = Tools.ToDouble(NewValues[Index]);
						}
						break;
					case "Stock_Level":
						if (!string.IsNullOrEmpty(NewValues[Index]))
						{
							MyStockLevel = Tools.ToInt(NewValues[Index]);
						}
						break;
					case "Stock_On_Order":
						MyStockOnOrder = Tools.ToInt(NewValues[Index]);
						break;
					case "Stock_Due_Comment":
						MyStockDueComment = NewValues[Index];
						break;
					case "Category":
						MyCategory = NewValues[Index];
						break;
					case "Sub_Category":
						MySubCategory = NewValues[Index];
						break;
					case "Fulfilment_Type":
						MyFulfilmentType = NewValues[Index];
						break;
					case "EAN":
						MyEAN = NewValues[Index];
						break;
					case "Vat_Rate":
						MyVatRate = Tools.ToDouble(NewValues[Index]);
						break;
					case "Image_Name":
						// Every "detail" in the image name becomes "zoom".
						MyImageName = NewValues[Index].Replace("detail","zoom");
						break;
					case "Best_Buy":
						// Only the exact value "X" marks the product as spotlighted; any other
						// text clears it.
						Spotlight = NewValues[Index] == "X";
						break;
					case "":
						break;
					default:
						// An "Atrib" column holds an attribute name and the next column holds its
						// value, e.g. names ["Atrib1","Atrib1V"] and values ["Colour","Red"] give
						// Values["Colour"] = "Red". The Index++ below skips the value column even
						// when the pair is empty.
						if (NewNames[Index].StartsWith("Atrib"))
						{
							if (Index + 1 < NewValues.Length && !string.IsNullOrEmpty(NewValues[Index]) && !string.IsNullOrEmpty(NewValues[Index + 1]) )
							{
								// "Additional Info" replaces the description with HTML-stripped
								// text. "Special Offers" is appended after any existing
								// description instead.
								if (NewValues[Index] == "Additional Info")
								{
									MyDescription = ParseHTML(NewValues[Index + 1]);
								}
								else if (NewValues[Index] == "Special Offers")
								{
									// A null description concatenates as empty, and Trim removes
									// the leading separator whitespace that would then remain.
									MyDescription = (MyDescription + " \n \n Special Offer: \n \n " + ParseHTML(NewValues[Index + 1])).Trim();
								}
								else if (!MyValues.ContainsKey(NewValues[Index]))
								{
									MyValues.Add(NewValues[Index], NewValues[Index + 1]);
								}
								else
								{
									// A repeated attribute name keeps its first value; the later
									// one is only logged.
									Console.WriteLine("Duplicate: " + NewNames[Index] + " " + MyStockCode + " " + NewValues[Index]);
								}
							}
							Index++;
						}
						else
						{
							Console.WriteLine("Not Found " + NewNames[Index] + "=" + NewValues[Index]);
							// Dictionary.Add throws if this column name is already a key, for
							// example when it repeats or equals an earlier attribute name.
							MyValues.Add(NewNames[Index], NewValues[Index]);
						}
						break;
				}
			}

			// Category and SubCategory are never empty after construction; a missing value becomes
			// "Misc".
			if (string.IsNullOrEmpty(MyCategory))
			{
				MyCategory = "Misc";
			}
			if (string.IsNullOrEmpty(MySubCategory))
			{
				MySubCategory = "Misc";
			}
		}

		public bool Spotlight
		{
			get
			{
				return MySpotlight;
			}
			set
			{
				MySpotlight = value;
			}
		}

		public long Id
		{
			get
			{
				return MyId;
			}
			set
			{
				MyId = value;
			}
		}

		public bool InFilter(Dictionary<string, object[]> Filters)
		{
			// With no filters, every product passes.
			if (Filters.Count == 0)
			{
				return true;
			}
			else
			{
				object[] Values;
				bool Found;

				// filter
				if (Filters.ContainsKey("Brand"))
				{
					Found = false;

					// lookup options.
					foreach (Object Option in Filters["Brand"])
					{
						// Brand options must be strings. The product passes this filter if its
						// brand equals any one option.
						if ((string)Option == Brand)
						{
							Found = true;
							break;
						}
					}

					if (!Found)
					{
						return false;
					}
				}

				if (Filters.ContainsKey("Price"))
				{
					Found = false;

					// lookup options.
					foreach (Object Option in Filters["Price"])
					{
						// Price options must be boxed doubles and are compared to RetailPrice by
						// exact equality.
						if ((double)Option == RetailPrice)
						{
							Found = true;
							break;
						}
					}

					if (!Found)
					{
						return false;
					}
				}

				// Each filter key that names one of the product's attributes must match one of its
				// options. Keys that name no attribute, apart from Brand and Price, do not exclude
				// the product.
				foreach (KeyValuePair<string, string> Item in MyValues)
				{
					if (Filters.ContainsKey(Item.Key))
					{
						Found = false;
						Values = Filters[Item.Key];

						for (int Index = 0; Index < Values.Length; Index++)
						{
							// A string option must equal the value exactly. An int option is
							// compared with Tools.ToInt of the value. Options of any other type
							// never match.
							if (Values[Index] is string && (string)Values[Index] == Item.Value)
							{
								Found = true;
								break;
							}
							else if (Values[Index] is int && (int)Values[Index] == Tools.ToInt(Item.Value))
							{
								Found = true;
								break;
							}
						}

						if (!Found)
						{
							return false;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Turns list items into bullet lines and replaces every remaining tag with a space. For
		/// example "a&lt;b&gt;c" becomes "a c". An unclosed '&lt;' removes the rest of the text.
		/// </summary>
		private string ParseHTML(string Source)
		{
			Source = Source.Replace("\r\n","");
			Source = Source.Replace("<li>", " \n ● ");
			Source = Source.Replace("<LI>", " \n ● ");
			Source = Source.Replace("<li.", " \n ● ");
			Source = Source.Replace("<Li.", " \n ● ");
			Source = Source.Replace("&#176", "°");

			int Open = 0;
			do
			{
				Open = Source.IndexOf('<');

				if (Open > -1)
				{
					int Close = Source.IndexOf('>', Open);
					if (Close == -1)
					{
						// With no closing '>', Substring(Close + 1) is empty, so everything from
						// '<' onward is dropped and the loop ends.
						Close = Source.Length - 1;
					}

					Source = Source.Substring(0, Open) + " " + Source.Substring(Close + 1);
				}
			}
			while (Open > -1);

			return Source.Trim();
		}

		public bool InSearch(string[] SearchWords)
		{
			// A null or empty word list matches every product.
			if (SearchWords == null || SearchWords.Length == 0)
			{
				return true;
			}
			else
			{
				int Hits = 0;
				bool Match = false;

				// go and check all the search words.
				for (int SearchIndex=0; SearchIndex< SearchWords.Length; SearchIndex++)
				{
					Match = false;

					if (!Match && !string.IsNullOrEmpty(Brand) && Brand.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(Description) && Description.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(Category) && Category.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(SubCategory) && SubCategory.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(Model) && Model.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(SubModel) && SubModel.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match && !string.IsNullOrEmpty(StockCode) && StockCode.ToLower().Contains(SearchWords[SearchIndex]))
					{
						Hits++;
						Match = true;
					}
					if (!Match)
					{
						foreach (KeyValuePair<string, string> Item in MyValues)
						{
							// Skip empty string values.
							if (!Match && !string.IsNullOrEmpty(Item.Value) && Item.Value.ToLower().Contains(SearchWords[SearchIndex]))
							{
								Hits++;
								Match = true;
							}
						}
					}
				}

				// True only when every search word was found somewhere; e.g. 2 hits for 3 words
				// fails.
				return Hits == SearchWords.Length;
			}
		}

		public string StockCode
		{
			get
			{
				return MyStockCode;
			}
		}

		public string Brand
		{
			get
			{
				return MyBrand;
			}
		}

		public string Model
		{
			get
			{
				return MyModel;
			}
		}

		public string SubModel
		{
			get
			{
				return MySubModel;
			}
		}

		public string Description
		{
			get
			{
				return MyDescription;
			}
		}

		public string StockDueDate
		{
			get
			{
				return MyStockDueDate;
			}
		}

		public string StockDueComment
		{
			get
			{
				return MyStockDueComment;
			}
		}

		public double CostPrice
		{
			get
			{
				return MyCostPrice;
			}
		}

		public double SellingPrice
		{
			get
			{
				return MySellingPrice;
			}
		}

		public double RetailPrice
		{
			get
			{
				return MyRetailPrice;
			}
		}

		public int StockLevel
		{
			get
			{
				return MyStockLevel;
			}
		}

		public int StockOnOrder
		{
			get
			{
				return MyStockOnOrder;
			}
		}

		public string Category
		{
			get
			{
				return MyCategory;
			}
		}

		public string SubCategory
		{
			get
			{
				return MySubCategory;
			}
		}

		public string FulfilmentType
		{
			get
			{
				return MyFulfilmentType;
			}
		}

		public string EAN
		{
			get
			{
				return MyEAN;
			}
		}

		public double VatRate
		{
			get
			{
				return MyVatRate;
			}
		}

		public string ImageName
		{
			get
			{
				return MyImageName;
			}
		}

		/// <summary>
		/// Returns the live dictionary, so changes to it alter later InFilter and InSearch results.
		/// </summary>
		public Dictionary<string, string> Values
		{
			get
			{
				return MyValues;
			}
		}
	}
}
