/*
 * Declares a Windows Forms dialog for print settings of a DataGridView. It holds private fields
 * for its controls and dialogs, and public fields for the chosen print options with their starting
 * values. No initializer here creates a control, so every control field stays null until something
 * assigns it. Option defaults come from field initializers, which in C# run before any constructor
 * body, so constructor code can override them. EditorBrowsable(Never) hides the type from editor
 * completion lists, and dgvtoprint is the only control field other code can reach by name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace VBprinter40
{
	[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class DataGridViewPrintSet : System.Windows.Forms.Form
	{
		/// <summary>
		/// Container for the form's non-control components, as in the usual designer pattern. It is
		/// null until assigned, so code that walks or disposes it must check for null first, or it
		/// throws NullReferenceException.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox GroupBoxtablestyle;
		private System.Windows.Forms.RadioButton R4;
		private System.Windows.Forms.RadioButton R3;
		private System.Windows.Forms.RadioButton R2;
		private System.Windows.Forms.RadioButton R1;
		/// <summary>
		/// FontDialog1, ColorDialog1, OpenFileDialog1 and SaveFileDialog1 are each a single
		/// instance, so any property set on one, such as a chosen font, colour or file name, stays
		/// on it between ShowDialog calls until it is reset.
		/// </summary>
		private System.Windows.Forms.FontDialog FontDialog1;
		private System.Windows.Forms.Button Button3;
		private System.Windows.Forms.GroupBox GroupBox3;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.ComboBox dq;
		private System.Windows.Forms.ComboBox bk;
		private System.Windows.Forms.Label Label5;
		private System.Windows.Forms.ComboBox fx;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.ComboBox minsize;
		private System.Windows.Forms.Label Label6;
		private System.Windows.Forms.CheckBox bj;
		private System.Windows.Forms.CheckBox bt;
		private System.Windows.Forms.CheckBox gd;
		private System.Windows.Forms.CheckBox kd;
		private System.Windows.Forms.GroupBox gz;
		private System.Windows.Forms.GroupBox fl;
		/// <summary>
		/// NumericUpDown.Value is a decimal, so copying it into a float field such as linespace or
		/// myrowheight needs an explicit cast, while copying it into the decimal fields
		/// mypaperwidth and mypaperheight does not.
		/// </summary>
		private System.Windows.Forms.NumericUpDown gzjj;
		private System.Windows.Forms.CheckBox lz;
		private System.Windows.Forms.Label Label7;
		private System.Windows.Forms.Label Label8;
		private System.Windows.Forms.CheckBox zh;
		private System.Windows.Forms.Label Label9;
		private System.Windows.Forms.NumericUpDown ljj;
		private System.Windows.Forms.ComboBox ls;
		private System.Windows.Forms.GroupBox fy;
		private System.Windows.Forms.ComboBox columns;
		private System.Windows.Forms.Label Label10;
		/// <summary>
		/// The only public control field, so outside code can assign or read it directly. It is
		/// null until assigned, and dereferencing it before then throws.
		/// </summary>
		public System.Windows.Forms.DataGridView dgvtoprint;
		private System.Windows.Forms.CheckBox gsf;
		private System.Windows.Forms.GroupBox GroupBoxheader2;
		private System.Windows.Forms.Button Button7;
		private System.Windows.Forms.TextBox pageright;
		private System.Windows.Forms.TextBox pagemiddle;
		private System.Windows.Forms.TextBox pageleft;
		private System.Windows.Forms.Label Label17;
		private System.Windows.Forms.Label Label18;
		private System.Windows.Forms.Label Label19;
		private System.Windows.Forms.GroupBox GroupBoxheader1;
		private System.Windows.Forms.Button Button8;
		private System.Windows.Forms.TextBox pager;
		private System.Windows.Forms.TextBox pagem;
		private System.Windows.Forms.TextBox pagel;
		private System.Windows.Forms.Label Label20;
		private System.Windows.Forms.Label Label21;
		private System.Windows.Forms.Label Label22;
		private System.Windows.Forms.GroupBox pt;
		private System.Windows.Forms.Label Label23;
		private System.Windows.Forms.TabControl TabControl1;
		private System.Windows.Forms.TabPage TabPage1;
		private System.Windows.Forms.TabPage TabPage2;
		private System.Windows.Forms.TabPage TabPage3;
		private System.Windows.Forms.Button Button9;
		private System.Windows.Forms.CheckedListBox C1;
		private System.Windows.Forms.Label fontshow;
		private System.Windows.Forms.Label headerfont;
		private System.Windows.Forms.Label Label26;
		private System.Windows.Forms.GroupBox GroupBoxxx1;
		private System.Windows.Forms.ComboBox ml;
		private System.Windows.Forms.ComboBox ldq;
		private System.Windows.Forms.Button Button10;
		private System.Windows.Forms.Label Label27;
		private System.Windows.Forms.Label Label28;
		private System.Windows.Forms.Button Button11;
		private System.Windows.Forms.Label columnfont;
		private System.Windows.Forms.Button Button4;
		private System.Windows.Forms.Button Button13;
		private System.Windows.Forms.Button Button12;
		private System.Windows.Forms.ColorDialog ColorDialog1;
		private System.Windows.Forms.GroupBox GroupBoxxx3;
		private System.Windows.Forms.Button Button14;
		private System.Windows.Forms.GroupBox GroupBoxxx2;
		private System.Windows.Forms.Button Button15;
		private System.Windows.Forms.Button Button16;
		private System.Windows.Forms.Button Button17;
		private System.Windows.Forms.GroupBox GroupBox13;
		private System.Windows.Forms.Button Button19;
		private System.Windows.Forms.Button Button18;
		private System.Windows.Forms.Button Button20;
		private System.Windows.Forms.Button Button21;
		private System.Windows.Forms.Button Button23;
		/// <summary>
		/// Holds the paper choice as list items. SelectedIndex is -1 while nothing is selected, so
		/// reading Items[SelectedIndex] in that state throws ArgumentOutOfRangeException.
		/// </summary>
		private System.Windows.Forms.ComboBox papertype;
		private System.Windows.Forms.Label Label46;
		private System.Windows.Forms.GroupBox GroupBox14;
		/// <summary>
		/// The margin boxes hold free text. A System.Drawing.Printing.Margins value counts in
		/// hundredths of an inch, so a one-inch left margin is the int 100, and text must be parsed
		/// to a number before it can become one.
		/// </summary>
		private System.Windows.Forms.TextBox pagemarginl;
		private System.Windows.Forms.Label Label47;
		private System.Windows.Forms.TextBox pagemarginb;
		private System.Windows.Forms.TextBox pagemargint;
		private System.Windows.Forms.Label Label50;
		private System.Windows.Forms.TextBox pagemarginr;
		private System.Windows.Forms.Label Label49;
		private System.Windows.Forms.Label Label48;
		private System.Windows.Forms.Button Button24;
		private System.Windows.Forms.Button Button25;
		private System.Windows.Forms.TabPage TabPage5;
		private System.Windows.Forms.Button Button2;
		private System.Windows.Forms.Button Button1;
		private System.Windows.Forms.Button Button22;
		private System.Windows.Forms.TextBox subtitle;
		private System.Windows.Forms.TextBox maintitle;
		private System.Windows.Forms.GroupBox GroupBoxtitle3;
		private System.Windows.Forms.Button Button5;
		private System.Windows.Forms.TextBox tabler;
		private System.Windows.Forms.TextBox tablem;
		private System.Windows.Forms.TextBox tablel;
		private System.Windows.Forms.Label Label13;
		private System.Windows.Forms.Label Label12;
		private System.Windows.Forms.Label Label11;
		private System.Windows.Forms.GroupBox GroupBoxtitle4;
		private System.Windows.Forms.Button Button6;
		private System.Windows.Forms.TextBox tableright;
		private System.Windows.Forms.TextBox tablemiddle;
		private System.Windows.Forms.TextBox tableleft;
		private System.Windows.Forms.Label Label14;
		private System.Windows.Forms.Label Label15;
		private System.Windows.Forms.Label Label16;
		private System.Windows.Forms.ComboBox zys;
		private System.Windows.Forms.Label Label54;
		private System.Windows.Forms.ComboBox fys;
		private System.Windows.Forms.Label Label55;
		private System.Windows.Forms.GroupBox GroupBoxheader3;
		private System.Windows.Forms.Button Button28;
		private System.Windows.Forms.Button Button29;
		private System.Windows.Forms.TextBox rightb;
		private System.Windows.Forms.TextBox rightm;
		private System.Windows.Forms.TextBox rightt;
		private System.Windows.Forms.Label Label56;
		private System.Windows.Forms.Label Label57;
		private System.Windows.Forms.Label Label58;
		private System.Windows.Forms.Button Button30;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog1;
		private System.Windows.Forms.SaveFileDialog SaveFileDialog1;
		private System.Windows.Forms.Button Button31;
		private System.Windows.Forms.CheckBox CheckBox1;
		private System.Windows.Forms.TabPage TabPage6;
		private System.Windows.Forms.GroupBox GroupBox17;
		private System.Windows.Forms.Button bbackcolor;
		private System.Windows.Forms.Label jsh;
		private System.Windows.Forms.Button bforecolor;
		private System.Windows.Forms.CheckBox Cbackcolor;
		private System.Windows.Forms.CheckBox Cforecolor;
		private System.Windows.Forms.CheckedListBox hz;
		private System.Windows.Forms.GroupBox GroupBox18;
		private System.Windows.Forms.Button Button33;
		private System.Windows.Forms.Label hzfontshow;
		private System.Windows.Forms.Button Button34;
		private System.Windows.Forms.Button Button35;
		private System.Windows.Forms.GroupBox GroupBoxhz;
		private System.Windows.Forms.GroupBox GroupBoxgroup;
		private System.Windows.Forms.GroupBox GroupBox21;
		private System.Windows.Forms.Label Label61;
		private System.Windows.Forms.Label Label59;
		private System.Windows.Forms.GroupBox GroupBox23;
		private System.Windows.Forms.ComboBox groupcolumn;
		private System.Windows.Forms.GroupBox GroupBox22;
		private System.Windows.Forms.RadioButton sortd;
		private System.Windows.Forms.RadioButton sorta;
		private System.Windows.Forms.ComboBox sortcolumn;
		private System.Windows.Forms.CheckBox addrownew;
		private System.Windows.Forms.CheckBox addrowid;
		private System.Windows.Forms.CheckBox groupnewpage;
		private System.Windows.Forms.Label Label64;
		private System.Windows.Forms.Button Button32;
		private System.Windows.Forms.ComboBox sumalign;
		private System.Windows.Forms.Label Label66;
		private System.Windows.Forms.ComboBox tabletopleftalign;
		private System.Windows.Forms.Label Label67;
		private System.Windows.Forms.ComboBox tablebottomleftalign;
		private System.Windows.Forms.Label Label68;
		private System.Windows.Forms.ComboBox tabletoprightalign;
		private System.Windows.Forms.ComboBox tabletopmiddlealign;
		private System.Windows.Forms.ComboBox tablebottomrightalign;
		private System.Windows.Forms.ComboBox tablebottommiddlealign;
		private System.Windows.Forms.CheckBox drawfooter;
		private System.Windows.Forms.CheckBox drawheader;
		private System.Windows.Forms.CheckBox autoaddrow;
		/// <summary>
		/// A single ToolTip component can show tips for many controls, each added with SetToolTip,
		/// and it keeps one text per control.
		/// </summary>
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.Windows.Forms.NumericUpDown NumericUpDown1;
		private System.Windows.Forms.Label Label78;
		private System.Windows.Forms.Label Label79;
		private System.Windows.Forms.GroupBox GroupBox24;
		private System.Windows.Forms.NumericUpDown myh;
		private System.Windows.Forms.Label Label81;
		private System.Windows.Forms.NumericUpDown myw;
		private System.Windows.Forms.Label Label82;
		private System.Windows.Forms.TabPage TabPage7;
		private System.Windows.Forms.Button Button36;
		private System.Windows.Forms.Button Button37;
		private System.Windows.Forms.CheckBox isdrawzdx;
		private System.Windows.Forms.Label Label83;
		private System.Windows.Forms.Button zdxlinecolor;
		private System.Windows.Forms.GroupBox GroupBoxwater;
		private System.Windows.Forms.NumericUpDown sytm;
		private System.Windows.Forms.Button Button26;
		private System.Windows.Forms.Button Button27;
		private System.Windows.Forms.ComboBox syfx;
		private System.Windows.Forms.TextBox sytext;
		private System.Windows.Forms.Label Label53;
		private System.Windows.Forms.Label Label52;
		private System.Windows.Forms.GroupBox GroupBoxZDX;
		private System.Windows.Forms.GroupBox GroupBoxzdx1;
		private System.Windows.Forms.Label Label88;
		private System.Windows.Forms.GroupBox GroupBoxzdx3;
		private System.Windows.Forms.GroupBox GroupBoxzdx2;
		private System.Windows.Forms.TextBox zdxtext;
		private System.Windows.Forms.RadioButton zdxtype_bottom;
		private System.Windows.Forms.RadioButton zdxtype_right;
		private System.Windows.Forms.RadioButton zdxtype_top;
		private System.Windows.Forms.RadioButton zdxtype_left;
		private System.Windows.Forms.RadioButton zdx_dashdotdot;
		private System.Windows.Forms.RadioButton zdx_dashdot;
		private System.Windows.Forms.RadioButton zdx_dot;
		private System.Windows.Forms.RadioButton zdx_dash;
		private System.Windows.Forms.RadioButton zdx_solid;
		private System.Windows.Forms.TextBox zdxposition;
		/// <summary>
		/// rowheight is the control and myrowheight is the float option. They are separate fields,
		/// and a change to one does not reach the other unless code copies it.
		/// </summary>
		private System.Windows.Forms.NumericUpDown rowheight;
		private System.Windows.Forms.Label Label24;
		private System.Windows.Forms.Button Button38;
		private System.Windows.Forms.Button Button39;
		/// <summary>
		/// gwxouterborderwidth and gwxdoublinespace hold text, while myouterborderwidth and
		/// thedoublelinespace are floats. Turning the text into a float needs a parse, and
		/// float.Parse throws FormatException on text such as an empty box.
		/// </summary>
		private System.Windows.Forms.TextBox gwxouterborderwidth;
		private System.Windows.Forms.TextBox gwxdoublinespace;
		private System.Windows.Forms.Label Label89;
		private System.Windows.Forms.Label Label85;
		private System.Windows.Forms.CheckBox gwxdoubleline;
		private System.Windows.Forms.CheckBox gwxouterborder;
		private System.Windows.Forms.Label Label90;
		private System.Windows.Forms.GroupBox GroupBoxtitle2;
		private System.Windows.Forms.GroupBox GroupBoxtitle1;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.CheckBox yj;
		private System.Windows.Forms.GroupBox GroupBox31;
		private System.Windows.Forms.GroupBox GroupBox11;
		private System.Windows.Forms.TextBox cbottom;
		private System.Windows.Forms.TextBox ctop;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.TextBox cright;
		private System.Windows.Forms.Label Label25;
		private System.Windows.Forms.TextBox cleft;
		private System.Windows.Forms.Label Label29;
		private System.Windows.Forms.Label Label30;
		private System.Windows.Forms.Button savefangan;
		private System.Windows.Forms.TabPage TabPage4;
		private System.Windows.Forms.SplitContainer SplitContainer1;
		private System.Windows.Forms.GroupBox GroupBoxpaper;
		private System.Windows.Forms.GroupBox GroupBox1;
		private System.Windows.Forms.TabPage TabPage8;
		private System.Windows.Forms.GroupBox GroupBox4;
		private System.Windows.Forms.GroupBox GroupBox2;
		private System.Windows.Forms.NumericUpDown reportfooterspace;
		private System.Windows.Forms.Label Label35;
		private System.Windows.Forms.Button reportfootercolor;
		private System.Windows.Forms.Button reportfooterfont;
		private System.Windows.Forms.TextBox reportfootertext;
		private System.Windows.Forms.Label Label36;
		private System.Windows.Forms.Label Label37;
		private System.Windows.Forms.Label Label38;
		private System.Windows.Forms.ComboBox reportfooteralignment;
		private System.Windows.Forms.NumericUpDown reportheaderspace;
		private System.Windows.Forms.Label Label34;
		private System.Windows.Forms.Button reportheadercolor;
		private System.Windows.Forms.Button reportheaderfont;
		private System.Windows.Forms.TextBox reportheadertext;
		private System.Windows.Forms.Label Label33;
		private System.Windows.Forms.Label Label32;
		private System.Windows.Forms.Label Label31;
		private System.Windows.Forms.ComboBox reportheaderalignment;
		private System.Windows.Forms.Label Label39;
		private System.Windows.Forms.CheckBox gzwrap;
		/// <summary>
		/// Starts at 0f until assigned. In C#, dividing a float by zero gives Infinity or NaN
		/// rather than throwing, so a result computed before this is set does not fail loudly.
		/// </summary>
		private float PIXELSPERINCHX;
		/// <summary>
		/// A plain public flag with no property logic, so setting it fires no event and updates no
		/// control by itself.
		/// </summary>
		public bool PaperLandscape = false;
		/// <summary>
		/// ztitle and ftitle start as empty strings, not null, so Length and concatenation work on
		/// them without a null check.
		/// </summary>
		public string ztitle = "";
		public string ftitle = "";
		/// <summary>
		/// ztitlefont and ftitlefont are reference fields with no initializer, so they are null
		/// until assigned, and reading Size or Name from them first throws.
		/// </summary>
		public Font ztitlefont;
		public Font ftitlefont;
		public int printtype = 0;
		/// <summary>
		/// StringAlignment has three values, Near, Center and Far. Near is its zero value, so this
		/// initializer gives the same result as leaving it out.
		/// </summary>
		public System.Drawing.StringAlignment bgalignment = StringAlignment.Near;
		public bool zoomtopaperwidth = false;
		public bool autoresizerowheight = false;
		/// <summary>
		/// The int literal 5 converts implicitly to the float 5.0f, so no suffix is needed here,
		/// unlike the fractional literal on columnspace.
		/// </summary>
		public float minfontsize = 5;
		/// <summary>
		/// reppagetitle and myisshowaboutpage are the only bool options initialised to true. Every
		/// other bool field starts false, by initializer or by default.
		/// </summary>
		public bool reppagetitle = true;
		public bool printbackcolor = false;
		public string myborder = "";
		/// <summary>
		/// linespace starts at 1f and columnspace at 0.4667f. Both are floats, so assigning a
		/// double to either needs a cast.
		/// </summary>
		public float linespace = 1;
		public bool printzero = false;
		public bool autowrap = false;
		public int mycolumns = 0;
		/// <summary>
		/// The f suffix is required because a fractional literal without it is a double, and C#
		/// does not convert double to float implicitly.
		/// </summary>
		public float columnspace = 0.4667f;
		public bool lastpagemode = false;
		/// <summary>
		/// mycolumns, fixedcols and printtype all start at 0, the same value an int field gets with
		/// no initializer.
		/// </summary>
		public int fixedcols = 0;
		/// <summary>
		/// The only option string with a non-empty default. Code that tests for an empty name will
		/// therefore see text here until something clears it.
		/// </summary>
		public string documentname = "清单";
		/// <summary>
		/// PaperKind.Custom is the enum's zero value, so this field starts with the same value
		/// default(PaperKind) would give.
		/// </summary>
		public System.Drawing.Printing.PaperKind paperkind = System.Drawing.Printing.PaperKind.Custom;
		/// <summary>
		/// Null, not zero margins, until it is assigned. Dereferencing it before that throws.
		/// </summary>
		public System.Drawing.Printing.Margins mypapermarign = null;
		public bool autoformat = false;
		/// <summary>
		/// A private counter that starts at 1, not 0. Arithmetic that divides by it or indexes from
		/// it sees 1 before any assignment.
		/// </summary>
		private int colcount = 1;
		/// <summary>
		/// Private and initialised to an empty string, so comparisons against it do not need a null
		/// check.
		/// </summary>
		private string curitem = "";
		public bool isfirsttimeshow = false;
		/// <summary>
		/// These twelve page and table text fields all start as empty strings, so an unset position
		/// gives "" rather than null when read or concatenated.
		/// </summary>
		public string mypagel = "";
		public string mypagem = "";
		public string mypager = "";
		public string mypageleft = "";
		public string mypageright = "";
		public string mypagemiddle = "";
		public string mytablel = "";
		public string mytablem = "";
		public string mytabler = "";
		public string mytableleft = "";
		public string mytablemiddle = "";
		public string mytableright = "";
		/// <summary>
		/// The four fonts have no initializer and stay null until assigned.
		/// </summary>
		public System.Drawing.Font myfooterfont;
		public System.Drawing.Font myheaderfont;
		public System.Drawing.Font mytopfont;
		public System.Drawing.Font mybottomfont;
		/// <summary>
		/// Colour fields without an initializer hold default(Color), which equals Color.Empty, so
		/// IsEmpty is true for them until a colour is stored.
		/// </summary>
		public System.Drawing.Color myfootercolor;
		public System.Drawing.Color myheadercolor;
		public System.Drawing.Color mydefaultcolor;
		public string mywatermarktext = "";
		public System.Drawing.Font mywatermarkfont;
		/// <summary>
		/// A byte holds only 0 to 255. An int needs an explicit cast to fit, and in an unchecked
		/// context (byte)300 wraps to 44, since 300 − 256 = 44.
		/// </summary>
		public byte mywatermarkopacity = 0;
		public bool mywatermarklandscape = false;
		/// <summary>
		/// Color.Empty is not the same as Color.Black or Color.Transparent. Comparing against
		/// those will not match an unset colour.
		/// </summary>
		public System.Drawing.Color mywatermarkcolor = System.Drawing.Color.Empty;
		/// <summary>
		/// Starts at 3. It is a plain int with no range check here, so negative or very large
		/// values are stored as given.
		/// </summary>
		public int myshapedepth = 3;
		public int mytitletextstyle = 0;
		public int mysubtitlestyle = 0;
		public string schemefilename = "";
		public string myrightt = "";
		public string myrightm = "";
		public string myrightb = "";
		public System.Drawing.Font myrightfont;
		public System.Drawing.Color myrightcolor;
		/// <summary>
		/// An empty string by default, with no parsing here. Whatever format it uses is applied by
		/// the code that reads it.
		/// </summary>
		public string myhzcolumns = "";
		public System.Drawing.Font myhzfont;
		public System.Drawing.Color myhzforecolor;
		public System.Drawing.Color myhzbackcolor;
		/// <summary>
		/// Starts at 0, and nothing in this declaration ties it to the row count of dgvtoprint. It
		/// keeps whatever value was last assigned.
		/// </summary>
		public int datarowcount = 0;
		public bool myisimmediateprint = false;
		public string mywindowtext = "";
		public string currentprintname = "";
		public bool myIsDGVCellValignmentCenter = false;
		public string mysortcolumn = "";
		public bool mysorttype = false;
		public string mygroupcolumne = "";
		public bool mygroupnewpage = false;
		public bool myaddrowid = false;
		public bool myaddrownew = false;
		public bool myIsImmediatePrintNotPreviewShowPrintDialog = false;
		public bool myIsShowMessageIfPrinterNotSupportPaper = false;
		/// <summary>
		/// A TreeView reference that is null until assigned. Reading its Nodes before then throws.
		/// </summary>
		public System.Windows.Forms.TreeView myheader;
		/// <summary>
		/// Unlike the empty-string defaults above, papername has no initializer and starts null, so
		/// string methods called on it before assignment throw.
		/// </summary>
		public string papername;
		/// <summary>
		/// mypaperwidth and mypaperheight are decimals that start at 0m, the same type as
		/// NumericUpDown.Value.
		/// </summary>
		public decimal mypaperwidth;
		public decimal mypaperheight;
		public bool myisuseAPIprintDialog = false;
		/// <summary>
		/// All seven alignment options start at Near, the zero value of StringAlignment.
		/// </summary>
		public System.Drawing.StringAlignment myTableTopLeftTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableTopMiddleTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableTopRightTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomLeftTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomMiddleTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomRightTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment mySumNumberAlign = StringAlignment.Near;
		/// <summary>
		/// Null until assigned. Image implements IDisposable, so whoever creates the image decides
		/// when to dispose it.
		/// </summary>
		public System.Drawing.Image mypagebackgroundimage;
		public bool myisshowaboutpage = true;
		public bool myisdrawpageheaderline = false;
		public bool myisdrawpagefooterline = false;
		public bool myisdrawmargin = false;
		public bool myisautoaddemptyrow = false;
		public bool mycaneditprintsettings = false;
		public bool myenabledprint = false;
		public bool myisdrawtablefootereverypage = false;
		/// <summary>
		/// A private Ruler reference with no initializer, null until something creates or assigns
		/// one.
		/// </summary>
		private Ruler myp;
		/// <summary>
		/// myisusedoubleline and myouterborder have no initializer and start false.
		/// myouterbordercolor starts as Color.Empty, and the two width and space floats start at
		/// 0f.
		/// </summary>
		public bool myisusedoubleline;
		public bool myouterborder;
		public System.Drawing.Color myouterbordercolor;
		public float myouterborderwidth;
		public float thedoublelinespace;
		/// <summary>
		/// myZDXtext starts null, not empty, because it has no initializer. The font starts null
		/// and both colours start as Color.Empty.
		/// </summary>
		public string myZDXtext;
		public System.Drawing.Font myZDXfont;
		public System.Drawing.Color myZDXtextcolor;
		public System.Drawing.Color myZDXlinecolor;
		/// <summary>
		/// DashStyle.Solid is the zero value of DashStyle, so without an assignment this field
		/// reads as Solid.
		/// </summary>
		public System.Drawing.Drawing2D.DashStyle myZDXlinestyle;
		/// <summary>
		/// myZDXposition and myrowheight are floats that start at 0f until assigned.
		/// </summary>
		public float myZDXposition;
		public float myrowheight;
		/// <summary>
		/// Has no initializer, so it starts false, as do NeedReadFangAn and the nine myEnableChange
		/// flags below.
		/// </summary>
		public bool myEnableChangeScheme;
		/// <summary>
		/// Private, separate from the public schemefilename; the dialog's Load copies
		/// schemefilename into it.
		/// </summary>
		private string s_schemefilename;
		public bool NeedReadFangAn;
		/// <summary>
		/// The only field typed by the nested TheZDXTYPE. It starts at LEFT through its initializer
		/// rather than the enum's default value.
		/// </summary>
		public DataGridViewPrintSet.TheZDXTYPE myZDXtype = DataGridViewPrintSet.TheZDXTYPE.LEFT;
		public bool myisdrawZDX = false;
		/// <summary>
		/// These nine flags have no initializers, so each starts false.
		/// </summary>
		public bool myEnableChangePageSettings;
		public bool myEnableChangeTitle;
		public bool myEnableChangeTableStyle;
		public bool myEnableChangeTableSettings;
		public bool myEnableChangeHeaderAndFooter;
		public bool myEnableChangeGroup;
		public bool myEnableChangeSum;
		public bool myEnableChangeZDX;
		public bool myEnableChangeWaterMark;

		/// <summary>
		/// The report header and footer text start as empty strings. Their alignments start at
		/// Near, their fonts are null, their colours are Color.Empty and their space floats are 0f
		/// until assigned.
		/// </summary>
		public string myreportheadertext = "";
		public System.Drawing.StringAlignment myreportheaderalignment;
		public System.Drawing.Font myreportheaderfont;
		public System.Drawing.Color myreportheadercolor;
		public float myreportheaderspace;
		public string myreportfootertext = "";
		public System.Drawing.StringAlignment myreportfooteralignment;
		public System.Drawing.Font myreportfooterfont;
		public System.Drawing.Color myreportfootercolor;
		public float myreportfooterspace;

	}
}
