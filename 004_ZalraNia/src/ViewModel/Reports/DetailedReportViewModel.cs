/*
 * Builds a detailed, multi-language test report as a stream of printable objects that a
 * VirtualizedDocument pulls one at a time. PrepareDocument or RestartEnumerator loads a
 * LangProvider for each checked language and counts the printable nodes under the root.
 * RequestNextPrintableObject then walks three nested cursors: languages, device nodes, and the
 * printables built for the current node. For each language it emits a customer header, a test list
 * per device and a summary block. HasMoreDataToPrint reads the shared counters, and the report
 * number is read from and incremented in the settings database; DetailedReportRowViewModel is a
 * separate bindable row whose labels follow its language provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using System.Printing;
using PrintEngine.Document;
using PrintEngine.DocumentElements;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Properties;
using System.Collections.ObjectModel;
namespace ZalraNia.ViewModel.Reports
{
	public class DetailedReportViewModel : ReportBaseViewModel
	{
		/// <summary>
		/// A null context makes both RestartEnumerator and PrepareDocument return without doing
		/// anything.
		/// </summary>
		private IDatabaseContext _context;
		private Tree _root;
		/// <summary>
		/// Number of printable nodes in one language pass; currentItem counts nodes started in the
		/// current pass and is reset for each language.
		/// </summary>
		private int itemsCount;
		private int currentItem;
		/// <summary>
		/// Checked languages whose section has not begun yet; it drops by one as each language
		/// section starts.
		/// </summary>
		private int langsLeft;
		/// <summary>
		/// Three-level cursor shared by the request callback: node within language, and printables
		/// within node.
		/// </summary>
		private IEnumerator<Tree> _nodeEnumerator;
		private IEnumerator<PrintableObject> _printableEnumerator;
		private IEnumerator<LangProvider> _langEnumerator;

		public DetailedReportViewModel(Tree Customer, Tree Root, IDatabaseContext context)
			: base(Customer)
		{
			this._context = context;
			this._root = Root;
		}

		/// <summary>
		/// Flattens the subtree depth-first into printable nodes. Device nodes are kept.
		/// UserDefined nodes are kept when their template type is TreeFiledSetForDevice and are
		/// otherwise descended into. Any other node is descended into only when IncludeChilds is
		/// set, so a root of another type with IncludeChilds off yields an empty list and no
		/// document.
		/// </summary>
		private List<Tree> PrepareNodeList(Tree Node)
		{
			List<Tree> result = new List<Tree>();
			if (Node == null)
				return result;

			if (Node.Type != TreeType.Device && Node.Type != TreeType.UserDefined)
			{
				if (IncludeChilds)
				{
					foreach (Tree ch in Node.Childs)
					{
						List<Tree> parts = PrepareNodeList(ch);
						if ((parts != null) && (parts.Count > 0))
							result.AddRange(parts);
					}
				}
			}
			else if (Node.Type == TreeType.Device)
				result.Add(Node);

			else if (Node.Type == TreeType.UserDefined)
			{
				// sprawdzanie czy template id tego drzewa do template typu TreeFiledSetForDevice
				TemplateType templateType = ZalraNiaSettings.SettingsContext.Templates.Where(t => t != null && t.Id == Node.TemplateId).Select(t => t.Type).FirstOrDefault();

				// When no template matches the id, FirstOrDefault returns default(TemplateType).
				if (templateType == TemplateType.TreeFiledSetForDevice)
				{
					result.Add(Node);
				}
				else
				{
					// Children of such a node are searched even when IncludeChilds is off.
					foreach (var ch in Node.Childs)
					{
						List<Tree> parts = PrepareNodeList(ch);
						if ((parts != null) && (parts.Count > 0))
							result.AddRange(parts);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Resets the language cursor, languages-left count and node count, so the next request
		/// starts again with the first checked language; each LangProvider is loaded from Lang.xml
		/// in that language's DataLocalization folder.
		/// </summary>
		public override void RestartEnumerator()
		{
			if (_context == null)
				return;

			itemsCount = 0;
			currentItem = 0;

			List<PrintableObject> printables = new List<PrintableObject>();

			var langs = AvailableLanguages.Where(l => l.IsChecked).ToList().GetEnumerator();
			List<LangProvider> langProviders = new List<LangProvider>();

			List<Tree> nodeList = PrepareNodeList(_root);

			while (langs.MoveNext())
			{
				LangProvider lang = new LangProvider(langs.Current.DataLocalization + "\\Lang.xml");
				langProviders.Add(lang);
			}

			_langEnumerator = langProviders.GetEnumerator();
			langsLeft = langProviders.Count;
			this.itemsCount = nodeList.Count;
			// Clearing the printable cursor makes the next request fall through to the node or
			// language branches.
			this._printableEnumerator = null;


			base.RestartEnumerator();
		}

		/// <summary>
		/// Tries, in order, the rest of the current printables, the next node of the current
		/// language, the summary once nodes run out, and the next language; null ends the document.
		/// Each branch that builds a new list calls itself again to return its first item, so an
		/// empty list simply passes on to the next node or step.
		/// </summary>
		private PrintableObject RequestNextPrintableObject()
		{
			if (_printableEnumerator != null && _printableEnumerator.MoveNext())
			{
				return (_printableEnumerator.Current);
			}
			else if (_nodeEnumerator != null && _nodeEnumerator.MoveNext())
			{
				// Feeds HasMoreDataToPrint.
				currentItem++;
				List<PrintableObject> printables = new List<PrintableObject>();
				// The language cursor is already positioned, because the language branch runs
				// before any node is enumerated.
				LangProvider lang = _langEnumerator.Current;
				Tree CurrentNode = _nodeEnumerator.Current;

				List<Test> tests = new List<Test>();
				// With PrintLastTestOnly only the test with the latest Date is printed; otherwise
				// every test dated inclusively between DateFrom and DateTo. A node without tests
				// contributes nothing.
				if ((PrintLastTestOnly) && CurrentNode.Tests.Count > 0)
				{
					tests.Add(CurrentNode.Tests.OrderBy(x => x.Date).LastOrDefault());
				}
				else if (CurrentNode.Tests.Count > 0)
				{
					tests = CurrentNode.Tests.Where(t => (t.Date >= DateFrom) && (t.Date <= DateTo)).ToList();
				}

				foreach (Test test in tests)
				{
					// Each selected test opens with a bordered identification row: translated
					// labels followed by the node's id and localization cells, in columns of 100,
					// 150, 100 and 280.
					PrintableTable table = new PrintableTable( new List<PrintableRow>() 
                    {
                        new PrintableRow(
                        new List<PrintableTextCell>
                        {
                            new PrintableTextCell(lang.ReadValue("MainReportGrid", "ApplienceID"), Color.White, Color.Black){Font = new Font("Arial", 11, FontStyle.Bold) },
                            new VirtualizedNodeId(CurrentNode, Color.White, Color.Black) { Font = new Font("Arial", 11) },
							new PrintableTextCell(lang.ReadValue("MainReportGrid", "Localization"), Color.White, Color.Black) {Font = new Font("Arial", 11, FontStyle.Bold)},
							new VirtualizedNodeLocalization( CurrentNode, Color.White, Color.Black ) { Font = new Font("Arial", 11) }
                        }, new List<float>() { 100, 150, 100, 280 }) });

					printables.Add(table);
					// A test without electrical tests prints only its identification row.
					if (test.ElectricalTests.Count == 0)
					{
						continue;
					}

					foreach (ElectricalTest e_e in test.ElectricalTests)
					{
						List<PrintableTextCell> headerCells = new List<PrintableTextCell>();
						List<PrintableTextCell> contentCells = new List<PrintableTextCell>();
						int counter = 0;
						// False until the first row of this electrical test is emitted, so its
						// translated type appears once, in the first column of that row, and later
						// rows show a blank there.
						bool localizationSection = false;
						foreach (ElectricalResult er in e_e.ElectricalResults)
						{
							bool b = false;

							// Header text is the Translations entry for the key, or the raw key
							// when that entry is empty.
							String headerVal = lang.ReadValue("Translations", er.Key);
							if (String.IsNullOrEmpty(headerVal))
							{
								headerVal = er.Key;
							}
							PrintableTextCell headerCell = new PrintableTextCell(headerVal, Color.Transparent, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), UseBorder = false };
							headerCells.Add(headerCell);

							// A value bool.TryParse accepts becomes Clamp Used/UnUsed for keys
							// containing "Clamp" and PASS/FAIL otherwise; other values try
							// DefaultValues, then ValueTranslations, then print as they are.
							if (bool.TryParse(er.Value, out b))
							{
								if (er.Key.Contains("Clamp"))
								{
									if (b)
									{
										PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("Clamp", "Used"), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
										contentCells.Add(contentCell);
									}
									else
									{
										PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("Clamp", "UnUsed"), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
										contentCells.Add(contentCell);
									}
								}
								else
								{
									if (b)
									{
										PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("DefaultValues", "PASS"), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
										contentCells.Add(contentCell);
									}
									else
									{
										PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("DefaultValues", "FAIL"), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
										contentCells.Add(contentCell);
									}
								}
							}
							else if (!string.IsNullOrEmpty(lang.ReadValue("DefaultValues", er.Value)))
							{
								PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("DefaultValues", er.Value), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
								contentCells.Add(contentCell);
							}
							else if (!string.IsNullOrEmpty(lang.ReadValue("ValueTranslations", er.Value)))
							{
								PrintableTextCell contentCell = new PrintableTextCell(lang.ReadValue("ValueTranslations", er.Value), Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
								contentCells.Add(contentCell);
							}
							else
							{
								PrintableTextCell contentCell = new PrintableTextCell(er.Value, Color.White, Color.Black) { Font = new Font("Arial", 11), UseBorder = false };
								contentCells.Add(contentCell);
							}
							counter++;

							// Results are laid out two per row in five columns (80 plus four of
							// 150). For example, five results give rows (type, r1, r2), (blank,
							// r3, r4) and then a three-column row for r5.
							if (counter == 2)
							{
								String s = lang.ReadValue("Translations", e_e.Type);
								if (String.IsNullOrEmpty(s))
								{
									s = e_e.Type;
								}
								List<PrintableRow> rowss = new List<PrintableRow>();

								PrintableRow headerRow = new PrintableRow(new List<PrintableTextCell>() 
                                    {
                                        new PrintableTextCell((localizationSection? " ":s) , Color.White, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), UseBorder = false },
                                        headerCells[0],
                                        contentCells[0],
                                        headerCells[1],
                                        contentCells[1]
                                    }, new List<float>() { 80, 150, 150, 150, 150 }) { UseBorder = false }
								;

								rowss.Add(headerRow);

								table = new PrintableTable(rowss) { UseBorder = false };

								// Resetting the counter and both cell lists starts the next pair.
								counter = 0;
								localizationSection = true;
								contentCells.Clear();
								headerCells.Clear();
								table.UseBorder = false;
								printables.Add(table);
							}

						}

						// An odd result count leaves one pending result, printed in a three-column
						// row whose value column is widened to 400.
						if (counter < 2 && counter > 0 && headerCells.Count == 1)
						{

							String s = lang.ReadValue("Translations", e_e.Type);
							if (String.IsNullOrEmpty(s))
							{
								s = e_e.Type;
							}
							List<PrintableRow> rows = new List<PrintableRow>();

							PrintableRow headerRow = new PrintableRow(new List<PrintableTextCell>() 
                                    {
                                        new PrintableTextCell((localizationSection? " ":s) , Color.White, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), UseBorder = false },
                                        headerCells[0],
                                        contentCells[0]
                                    }, new List<float>() { 80, 150, 400 }) { UseBorder = false }
							;


							rows.Add(headerRow);

							table = new PrintableTable(rows) { UseBorder = false };
							table.UseBorder = false;
							printables.Add(table);

						}
					}

				}

				// Swapping in this node's printables and recursing returns its first object, or
				// moves on to the next node when the list is empty.
				_printableEnumerator = printables.GetEnumerator();
				return RequestNextPrintableObject();
			}

			//summary
			else if (_nodeEnumerator != null && !_nodeEnumerator.MoveNext())
			{
				// Reached once the node enumerator has run out and MoveNext returns false again:
				// emits a Summary heading and an Approved signature line, the latter marked
				// BreakAfterPrint.
				List<PrintableObject> printables = new List<PrintableObject>();
				printables.Add(new PrintableTextCell(_langEnumerator.Current.ReadValue("MainReportGrid", "Summary"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
				printables.Add(new PrintableTextCell(_langEnumerator.Current.ReadValue("MainReportGrid", "Approved") + @"          .................................................", Color.White, Color.Black) { Font = new Font("Arial", 10), MaxHeight = 21, BreakAfterPrint = true });

				// Nulling the node cursor makes the following request skip both node branches and
				// advance to the next language.
				_nodeEnumerator = null;
				_printableEnumerator = null;

				_printableEnumerator = printables.GetEnumerator();
				return RequestNextPrintableObject();
			}
			else if (_langEnumerator.MoveNext())
			{
				// Because this falls as each section starts, HasMoreDataToPrint stays true until
				// the last language has begun.
				langsLeft--;
				Tree currentUser = ZalraNiaSettings.CreateUserFromRegistrationData();

				List<PrintableObject> printables = new List<PrintableObject>();
				string reportLabel = Settings.Default.DetailedReportValue;
				// The stored DetailedReportValue label is used only for the application's current
				// language; another language, or an empty stored value, gets the translated button
				// caption followed by the report number, such as " 7".
				if (string.IsNullOrEmpty(reportLabel) || _langEnumerator.Current.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
				{
					reportLabel = _langEnumerator.Current.ReadValue("MainForm", "DetailedReportButton") + GetRaportIndex();
				}
				printables.Add(new PrintableCustomerData(_langEnumerator.Current, _context.Customer, currentUser, reportLabel));
				printables.Add(new PrintableTextCell(_langEnumerator.Current.ReadValue("MainReportGrid", "TestList"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
				// The node list is rebuilt and the counter reset for each language, so every
				// language section lists the same devices.
				List<Tree> nodeList = PrepareNodeList(_root);
				_nodeEnumerator = nodeList.GetEnumerator();
				_printableEnumerator = printables.GetEnumerator();
				currentItem = 0;
				return RequestNextPrintableObject();
			}

			// No language left, so null signals the end of the document.
			return null;
		}

		private PrintableObject RequestLogo()
		{
			if (Logo.StartsWith("pack://"))
			{
				return new PrintableProportionalImage(System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new System.Uri(Logo)).Stream)) { MaxHeight = 100 };
			}
			return new PrintableProportionalImage(Logo) { MaxHeight = 100 };
		}

		/// <summary>
		/// This is true while at least one more device or one more language section follows. For
		/// example, with itemsCount 3 it is true for currentItem 0 and 1, and at 2 only while a
		/// checked language remains to be printed.
		/// </summary>
		private bool HasMoreDataToPrint()
		{
			return (currentItem < (itemsCount - 1)) || langsLeft > 0;
		}

		/// <summary>
		/// Sets up the same language and node state as RestartEnumerator and, only when at least
		/// one printable node exists, gives a VirtualizedDocument the request, logo and has-more
		/// callbacks. Preview raises a render; print raises a render and then a print request, so
		/// with both flags set the render is requested twice.
		/// </summary>
		protected override void PrepareDocument(bool preview, bool print)
		{
			if (_context == null)
				return;

			itemsCount = 0;
			currentItem = 0;
			List<PrintableObject> printables = new List<PrintableObject>();

			var langs = AvailableLanguages.Where(l => l.IsChecked).ToList().GetEnumerator();

			Tree t = ZalraNiaSettings.CreateUserFromRegistrationData();

			string reportLabel = Settings.Default.DetailedReportValue + GetRaportIndex();

			List<LangProvider> langProviders = new List<LangProvider>();
			List<Tree> nodeList = PrepareNodeList(_root);
			while (langs.MoveNext())
			{
				LangProvider lang = new LangProvider(langs.Current.DataLocalization + "\\Lang.xml");
				langProviders.Add(lang);
			}

			_langEnumerator = langProviders.GetEnumerator();
			langsLeft = langProviders.Count;

			this.itemsCount = nodeList.Count;

			if (nodeList != null && nodeList.Count > 0)
			{
				// An empty list's enumerator fails its first MoveNext, so the first request goes
				// on to the language branch.
				_printableEnumerator = printables.GetEnumerator();
				VirtualizedDocument vd = new VirtualizedDocument(this.RequestNextPrintableObject, IsDemo);
				vd.RequestLogo = this.RequestLogo;
				vd.HasMoreDataToPrint = this.HasMoreDataToPrint;

				if (preview)
				{
					base.RaiseRequestRenderDocument(vd);
				}

				if (print)
				{
					base.RaiseRequestRenderDocument(vd);
					base.RaiseRequestPrintDocument(vd);
				}
			}
		}

		/// <summary>
		/// Returns the detailed-report number with a leading space, so a stored "7" gives " 7". It
		/// returns an empty string when IsNumerationEnabled holds exactly "False", and a single
		/// space when the index setting is missing or reading the settings throws.
		/// </summary>
		protected override string GetRaportIndex()
		{
			string value = "";
			try
			{
				SettingsDBContext db = SettingsDBContext.GetSettingsContext();
				Setting s0 = db.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault();
				if (s0 != null)
				{
					if (s0.Value == false.ToString())
						return "";
				}
				Setting s = db.Settings.Where(x => x.Key == "RaportDetailedIndex").FirstOrDefault();
				if (s != null)
				{
					value = s.Value;
				}
			}
			catch
			{
			}
			return " " + value;
		}

		/// <summary>
		/// Increments the stored RaportDetailedIndex when it parses as an integer, so "7" becomes
		/// "8"; a missing or non-numeric value is left unchanged. Exceptions are logged, not
		/// rethrown.
		/// </summary>
		protected override void AddRaportIndex()
		{
			try
			{
				SettingsDBContext db = SettingsDBContext.GetSettingsContext();
				Setting s = db.Settings.Where(x => x.Key == "RaportDetailedIndex").FirstOrDefault();
				if (s != null)
				{
					int i = 0;
					if (int.TryParse(s.Value, out i))
					{
						s.Value = (int.Parse(s.Value) + 1).ToString();
					}
				}
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}
	}

	/// <summary>
	/// Bindable row model whose Lang provider supplies the translated labels.
	/// </summary>
	public class DetailedReportRowViewModel : ObservableObject
	{
		private LangProvider _lang;

		private string _EvaluationLabel;

		private string _DateLabel;

		private Tree _parent;

		private DateTime? _date;

		public LangProvider Lang
		{
			get
			{
				return this._lang;
			}

			// Setting a provider refreshes both labels; setting null raises the change but leaves
			// the labels with their earlier text.
			set
			{
				this._lang = value;
				this.RaisePropertyChanged("Lang");
				if (this._lang != null)
				{
					this.EvaluationLabel = _lang.ReadValue("MainReportGrid", "Evaluation");
					this.DateLabel = _lang.ReadValue("MainReportGrid", "Date");
				}
			}
		}

		public string EvaluationLabel
		{
			get
			{
				return this._EvaluationLabel;
			}

			set
			{
				// Change notification is raised only when the text actually differs.
				if (this._EvaluationLabel != value)
				{
					this._EvaluationLabel = value;
					this.RaisePropertyChanged("EvaluationLabel");
				}
			}
		}

		public string DateLabel
		{
			get
			{
				return this._DateLabel;
			}

			set
			{
				if (this._DateLabel != value)
				{
					this._DateLabel = value;
					this.RaisePropertyChanged("DateLabel");
				}
			}
		}

		public Tree Parent
		{
			get
			{
				return this._parent;
			}

			set
			{
				// Unlike the label setters, this notifies on every assignment, even of the same
				// value.
				this._parent = value;
				this.RaisePropertyChanged("Parent");
			}
		}

		public ObservableCollection<ElectricalTest> ElectricalTests { get; set; }

		public DateTime? Date
		{
			get
			{
				return this._date;
			}
			set
			{
				this._date = value;
				this.RaisePropertyChanged("Date");
			}
		}
		public Evaluation Evaluation { get; set; }

		public bool IsDemo { get; set; }

		/// <summary>
		/// These read from Lang on every access, so Lang must be set first; with a null Lang they
		/// throw.
		/// </summary>
		public string ApplienceID { get { return this.Lang.ReadValue("MainReportGrid", "ApplienceID"); } }

		public string ApplienceName { get { return this.Lang.ReadValue("MainReportGrid", "ApplienceName"); } }

		public string Localization { get { return this.Lang.ReadValue("MainReportGrid", "Localization"); } }
	}
}
