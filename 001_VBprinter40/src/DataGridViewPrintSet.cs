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
		/// Holds the designer-created components so they can be disposed together with the form.
		/// Null until the designer code creates it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox _GroupBoxtablestyle;
		private System.Windows.Forms.RadioButton _R4;
		private System.Windows.Forms.RadioButton _R3;
		private System.Windows.Forms.RadioButton _R2;
		private System.Windows.Forms.RadioButton _R1;
		private System.Windows.Forms.FontDialog _FontDialog1;
		private System.Windows.Forms.Button _Button3;
		private System.Windows.Forms.GroupBox _GroupBox3;
		private System.Windows.Forms.Label _Label3;
		private System.Windows.Forms.ComboBox _dq;
		private System.Windows.Forms.ComboBox _bk;
		private System.Windows.Forms.Label _Label5;
		private System.Windows.Forms.ComboBox _fx;
		private System.Windows.Forms.Label _Label4;
		private System.Windows.Forms.ComboBox _minsize;
		private System.Windows.Forms.Label _Label6;
		private System.Windows.Forms.CheckBox _bj;
		private System.Windows.Forms.CheckBox _bt;
		private System.Windows.Forms.CheckBox _gd;
		private System.Windows.Forms.CheckBox _kd;
		private System.Windows.Forms.GroupBox _gz;
		private System.Windows.Forms.GroupBox _fl;
		private System.Windows.Forms.NumericUpDown _gzjj;
		private System.Windows.Forms.CheckBox _lz;
		private System.Windows.Forms.Label _Label7;
		private System.Windows.Forms.Label _Label8;
		private System.Windows.Forms.CheckBox _zh;
		private System.Windows.Forms.Label _Label9;
		private System.Windows.Forms.NumericUpDown _ljj;
		private System.Windows.Forms.ComboBox _ls;
		private System.Windows.Forms.GroupBox _fy;
		private System.Windows.Forms.ComboBox _columns;
		private System.Windows.Forms.Label _Label10;
		private System.Windows.Forms.DataGridView _dgvtoprint;
		private System.Windows.Forms.CheckBox _gsf;
		private System.Windows.Forms.GroupBox _GroupBoxheader2;
		private System.Windows.Forms.Button _Button7;
		private System.Windows.Forms.TextBox _pageright;
		private System.Windows.Forms.TextBox _pagemiddle;
		private System.Windows.Forms.TextBox _pageleft;
		private System.Windows.Forms.Label _Label17;
		private System.Windows.Forms.Label _Label18;
		private System.Windows.Forms.Label _Label19;
		private System.Windows.Forms.GroupBox _GroupBoxheader1;
		private System.Windows.Forms.Button _Button8;
		private System.Windows.Forms.TextBox _pager;
		private System.Windows.Forms.TextBox _pagem;
		private System.Windows.Forms.TextBox _pagel;
		private System.Windows.Forms.Label _Label20;
		private System.Windows.Forms.Label _Label21;
		private System.Windows.Forms.Label _Label22;
		private System.Windows.Forms.GroupBox _pt;
		private System.Windows.Forms.Label _Label23;
		private System.Windows.Forms.TabControl _TabControl1;
		private System.Windows.Forms.TabPage _TabPage1;
		private System.Windows.Forms.TabPage _TabPage2;
		private System.Windows.Forms.TabPage _TabPage3;
		private System.Windows.Forms.Button _Button9;
		private System.Windows.Forms.CheckedListBox _C1;
		private System.Windows.Forms.Label _fontshow;
		private System.Windows.Forms.Label _headerfont;
		private System.Windows.Forms.Label _Label26;
		private System.Windows.Forms.GroupBox _GroupBoxxx1;
		private System.Windows.Forms.ComboBox _ml;
		private System.Windows.Forms.ComboBox _ldq;
		private System.Windows.Forms.Button _Button10;
		private System.Windows.Forms.Label _Label27;
		private System.Windows.Forms.Label _Label28;
		private System.Windows.Forms.Button _Button11;
		private System.Windows.Forms.Label _columnfont;
		private System.Windows.Forms.Button _Button4;
		private System.Windows.Forms.Button _Button13;
		private System.Windows.Forms.Button _Button12;
		private System.Windows.Forms.ColorDialog _ColorDialog1;
		private System.Windows.Forms.GroupBox _GroupBoxxx3;
		private System.Windows.Forms.Button _Button14;
		private System.Windows.Forms.GroupBox _GroupBoxxx2;
		private System.Windows.Forms.Button _Button15;
		private System.Windows.Forms.Button _Button16;
		private System.Windows.Forms.Button _Button17;
		private System.Windows.Forms.GroupBox _GroupBox13;
		private System.Windows.Forms.Button _Button19;
		private System.Windows.Forms.Button _Button18;
		private System.Windows.Forms.Button _Button20;
		private System.Windows.Forms.Button _Button21;
		private System.Windows.Forms.Button _Button23;
		private System.Windows.Forms.ComboBox _papertype;
		private System.Windows.Forms.Label _Label46;
		private System.Windows.Forms.GroupBox _GroupBox14;
		private System.Windows.Forms.TextBox _pagemarginl;
		private System.Windows.Forms.Label _Label47;
		private System.Windows.Forms.TextBox _pagemarginb;
		private System.Windows.Forms.TextBox _pagemargint;
		private System.Windows.Forms.Label _Label50;
		private System.Windows.Forms.TextBox _pagemarginr;
		private System.Windows.Forms.Label _Label49;
		private System.Windows.Forms.Label _Label48;
		private System.Windows.Forms.Button _Button24;
		private System.Windows.Forms.Button _Button25;
		private System.Windows.Forms.TabPage _TabPage5;
		private System.Windows.Forms.Button _Button2;
		private System.Windows.Forms.Button _Button1;
		private System.Windows.Forms.Button _Button22;
		private System.Windows.Forms.TextBox _subtitle;
		private System.Windows.Forms.TextBox _maintitle;
		private System.Windows.Forms.GroupBox _GroupBoxtitle3;
		private System.Windows.Forms.Button _Button5;
		private System.Windows.Forms.TextBox _tabler;
		private System.Windows.Forms.TextBox _tablem;
		private System.Windows.Forms.TextBox _tablel;
		private System.Windows.Forms.Label _Label13;
		private System.Windows.Forms.Label _Label12;
		private System.Windows.Forms.Label _Label11;
		private System.Windows.Forms.GroupBox _GroupBoxtitle4;
		private System.Windows.Forms.Button _Button6;
		private System.Windows.Forms.TextBox _tableright;
		private System.Windows.Forms.TextBox _tablemiddle;
		private System.Windows.Forms.TextBox _tableleft;
		private System.Windows.Forms.Label _Label14;
		private System.Windows.Forms.Label _Label15;
		private System.Windows.Forms.Label _Label16;
		private System.Windows.Forms.ComboBox _zys;
		private System.Windows.Forms.Label _Label54;
		private System.Windows.Forms.ComboBox _fys;
		private System.Windows.Forms.Label _Label55;
		private System.Windows.Forms.GroupBox _GroupBoxheader3;
		private System.Windows.Forms.Button _Button28;
		private System.Windows.Forms.Button _Button29;
		private System.Windows.Forms.TextBox _rightb;
		private System.Windows.Forms.TextBox _rightm;
		private System.Windows.Forms.TextBox _rightt;
		private System.Windows.Forms.Label _Label56;
		private System.Windows.Forms.Label _Label57;
		private System.Windows.Forms.Label _Label58;
		private System.Windows.Forms.Button _Button30;
		private System.Windows.Forms.OpenFileDialog _OpenFileDialog1;
		private System.Windows.Forms.SaveFileDialog _SaveFileDialog1;
		private System.Windows.Forms.Button _Button31;
		private System.Windows.Forms.CheckBox _CheckBox1;
		private System.Windows.Forms.TabPage _TabPage6;
		private System.Windows.Forms.GroupBox _GroupBox17;
		private System.Windows.Forms.Button _bbackcolor;
		private System.Windows.Forms.Label _jsh;
		private System.Windows.Forms.Button _bforecolor;
		private System.Windows.Forms.CheckBox _Cbackcolor;
		private System.Windows.Forms.CheckBox _Cforecolor;
		private System.Windows.Forms.CheckedListBox _hz;
		private System.Windows.Forms.GroupBox _GroupBox18;
		private System.Windows.Forms.Button _Button33;
		private System.Windows.Forms.Label _hzfontshow;
		private System.Windows.Forms.Button _Button34;
		private System.Windows.Forms.Button _Button35;
		private System.Windows.Forms.GroupBox _GroupBoxhz;
		private System.Windows.Forms.GroupBox _GroupBoxgroup;
		private System.Windows.Forms.GroupBox _GroupBox21;
		private System.Windows.Forms.Label _Label61;
		private System.Windows.Forms.Label _Label59;
		private System.Windows.Forms.GroupBox _GroupBox23;
		private System.Windows.Forms.ComboBox _groupcolumn;
		private System.Windows.Forms.GroupBox _GroupBox22;
		private System.Windows.Forms.RadioButton _sortd;
		private System.Windows.Forms.RadioButton _sorta;
		private System.Windows.Forms.ComboBox _sortcolumn;
		private System.Windows.Forms.CheckBox _addrownew;
		private System.Windows.Forms.CheckBox _addrowid;
		private System.Windows.Forms.CheckBox _groupnewpage;
		private System.Windows.Forms.Label _Label64;
		private System.Windows.Forms.Button _Button32;
		private System.Windows.Forms.ComboBox _sumalign;
		private System.Windows.Forms.Label _Label66;
		private System.Windows.Forms.ComboBox _tabletopleftalign;
		private System.Windows.Forms.Label _Label67;
		private System.Windows.Forms.ComboBox _tablebottomleftalign;
		private System.Windows.Forms.Label _Label68;
		private System.Windows.Forms.ComboBox _tabletoprightalign;
		private System.Windows.Forms.ComboBox _tabletopmiddlealign;
		private System.Windows.Forms.ComboBox _tablebottomrightalign;
		private System.Windows.Forms.ComboBox _tablebottommiddlealign;
		private System.Windows.Forms.CheckBox _drawfooter;
		private System.Windows.Forms.CheckBox _drawheader;
		private System.Windows.Forms.CheckBox _autoaddrow;
		private System.Windows.Forms.ToolTip _ToolTip1;
		private System.Windows.Forms.NumericUpDown _NumericUpDown1;
		private System.Windows.Forms.Label _Label78;
		private System.Windows.Forms.Label _Label79;
		private System.Windows.Forms.GroupBox _GroupBox24;
		private System.Windows.Forms.NumericUpDown _myh;
		private System.Windows.Forms.Label _Label81;
		private System.Windows.Forms.NumericUpDown _myw;
		private System.Windows.Forms.Label _Label82;
		private System.Windows.Forms.TabPage _TabPage7;
		private System.Windows.Forms.Button _Button36;
		private System.Windows.Forms.Button _Button37;
		private System.Windows.Forms.CheckBox _isdrawzdx;
		private System.Windows.Forms.Label _Label83;
		private System.Windows.Forms.Button _zdxlinecolor;
		private System.Windows.Forms.GroupBox _GroupBoxwater;
		private System.Windows.Forms.NumericUpDown _sytm;
		private System.Windows.Forms.Button _Button26;
		private System.Windows.Forms.Button _Button27;
		private System.Windows.Forms.ComboBox _syfx;
		private System.Windows.Forms.TextBox _sytext;
		private System.Windows.Forms.Label _Label53;
		private System.Windows.Forms.Label _Label52;
		private System.Windows.Forms.GroupBox _GroupBoxZDX;
		private System.Windows.Forms.GroupBox _GroupBoxzdx1;
		private System.Windows.Forms.Label _Label88;
		private System.Windows.Forms.GroupBox _GroupBoxzdx3;
		private System.Windows.Forms.GroupBox _GroupBoxzdx2;
		private System.Windows.Forms.TextBox _zdxtext;
		private System.Windows.Forms.RadioButton _zdxtype_bottom;
		private System.Windows.Forms.RadioButton _zdxtype_right;
		private System.Windows.Forms.RadioButton _zdxtype_top;
		private System.Windows.Forms.RadioButton _zdxtype_left;
		private System.Windows.Forms.RadioButton _zdx_dashdotdot;
		private System.Windows.Forms.RadioButton _zdx_dashdot;
		private System.Windows.Forms.RadioButton _zdx_dot;
		private System.Windows.Forms.RadioButton _zdx_dash;
		private System.Windows.Forms.RadioButton _zdx_solid;
		private System.Windows.Forms.TextBox _zdxposition;
		private System.Windows.Forms.NumericUpDown _rowheight;
		private System.Windows.Forms.Label _Label24;
		private System.Windows.Forms.Button _Button38;
		private System.Windows.Forms.Button _Button39;
		private System.Windows.Forms.TextBox _gwxouterborderwidth;
		private System.Windows.Forms.TextBox _gwxdoublinespace;
		private System.Windows.Forms.Label _Label89;
		private System.Windows.Forms.Label _Label85;
		private System.Windows.Forms.CheckBox _gwxdoubleline;
		private System.Windows.Forms.CheckBox _gwxouterborder;
		private System.Windows.Forms.Label _Label90;
		private System.Windows.Forms.GroupBox _GroupBoxtitle2;
		private System.Windows.Forms.GroupBox _GroupBoxtitle1;
		private System.Windows.Forms.Label _Label1;
		private System.Windows.Forms.CheckBox _yj;
		private System.Windows.Forms.GroupBox _GroupBox31;
		private System.Windows.Forms.GroupBox _GroupBox11;
		private System.Windows.Forms.TextBox _cbottom;
		private System.Windows.Forms.TextBox _ctop;
		private System.Windows.Forms.Label _Label2;
		private System.Windows.Forms.TextBox _cright;
		private System.Windows.Forms.Label _Label25;
		private System.Windows.Forms.TextBox _cleft;
		private System.Windows.Forms.Label _Label29;
		private System.Windows.Forms.Label _Label30;
		private System.Windows.Forms.Button _savefangan;
		private System.Windows.Forms.TabPage _TabPage4;
		private System.Windows.Forms.SplitContainer _SplitContainer1;
		private System.Windows.Forms.GroupBox _GroupBoxpaper;
		private System.Windows.Forms.GroupBox _GroupBox1;
		private System.Windows.Forms.TabPage _TabPage8;
		private System.Windows.Forms.GroupBox _GroupBox4;
		private System.Windows.Forms.GroupBox _GroupBox2;
		private System.Windows.Forms.NumericUpDown _reportfooterspace;
		private System.Windows.Forms.Label _Label35;
		private System.Windows.Forms.Button _reportfootercolor;
		private System.Windows.Forms.Button _reportfooterfont;
		private System.Windows.Forms.TextBox _reportfootertext;
		private System.Windows.Forms.Label _Label36;
		private System.Windows.Forms.Label _Label37;
		private System.Windows.Forms.Label _Label38;
		private System.Windows.Forms.ComboBox _reportfooteralignment;
		private System.Windows.Forms.NumericUpDown _reportheaderspace;
		private System.Windows.Forms.Label _Label34;
		private System.Windows.Forms.Button _reportheadercolor;
		private System.Windows.Forms.Button _reportheaderfont;
		private System.Windows.Forms.TextBox _reportheadertext;
		private System.Windows.Forms.Label _Label33;
		private System.Windows.Forms.Label _Label32;
		private System.Windows.Forms.Label _Label31;
		private System.Windows.Forms.ComboBox _reportheaderalignment;
		private System.Windows.Forms.Label _Label39;
		private System.Windows.Forms.CheckBox _gzwrap;
		/// <summary>
		/// Set at runtime, not here. It stays 0 until assigned, so any conversion that divides by
		/// it must run after it is set.
		/// </summary>
		private float PIXELSPERINCHX;
		/// <summary>
		/// From here on, the public fields carry the chosen settings in and out of the dialog.
		/// Callers read and write them directly, so a rename breaks every caller that sets or reads
		/// them.
		/// </summary>
		public bool PaperLandscape = false;
		public string ztitle = "";
		public string ftitle = "";
		/// <summary>
		/// The Font fields in this class start as null. Code that draws or measures with them needs
		/// a fallback, or they must be assigned before use.
		/// </summary>
		public Font ztitlefont;
		public Font ftitlefont;
		public int printtype = 0;
		/// <summary>
		/// StringAlignment.Near is the enum's zero value, so this default matches what an
		/// unassigned field of this type would hold.
		/// </summary>
		public System.Drawing.StringAlignment bgalignment = StringAlignment.Near;
		public bool zoomtopaperwidth = false;
		public bool autoresizerowheight = false;
		/// <summary>
		/// A float, so fractional font sizes can be set.
		/// </summary>
		public float minfontsize = 5;
		public bool reppagetitle = true;
		public bool printbackcolor = false;
		public string myborder = "";
		public float linespace = 1;
		public bool printzero = false;
		public bool autowrap = false;
		public int mycolumns = 0;
		public float columnspace = 0.4667f;
		public bool lastpagemode = false;
		public int fixedcols = 0;
		public string documentname = "清单";
		/// <summary>
		/// default(PaperKind) is the enum's zero value, PaperKind.Custom. An unset paper kind
		/// therefore reads as a custom size rather than a standard one.
		/// </summary>
		public System.Drawing.Printing.PaperKind paperkind = default(System.Drawing.Printing.PaperKind);
		/// <summary>
		/// Margins is a class, so default(Margins) is null, not zero margins. Dereferencing it
		/// before it is assigned throws.
		/// </summary>
		public System.Drawing.Printing.Margins mypapermarign = default(System.Drawing.Printing.Margins);
		public bool autoformat = false;
		/// <summary>
		/// Starts at 1, not 0, unlike most counters here.
		/// </summary>
		private int colcount = 1;
		private string curitem = "";
		public bool isfirsttimeshow = false;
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
		public System.Drawing.Font myfooterfont;
		public System.Drawing.Font myheaderfont;
		public System.Drawing.Font mytopfont;
		public System.Drawing.Font mybottomfont;
		public System.Drawing.Color myfootercolor;
		public System.Drawing.Color myheadercolor;
		public System.Drawing.Color mydefaultcolor;
		public string mywatermarktext = "";
		public System.Drawing.Font mywatermarkfont;
		/// <summary>
		/// A byte, so the opacity is limited to 0..255. The default of 0 is the low end of that
		/// range.
		/// </summary>
		public byte mywatermarkopacity = 0;
		public bool mywatermarklandscape = false;
		/// <summary>
		/// default(Color) is Color.Empty, which is not the same as Color.Black or
		/// Color.Transparent. Comparing against those will not match an unset colour.
		/// </summary>
		public System.Drawing.Color mywatermarkcolor = default(System.Drawing.Color);
		/// <summary>
		/// Defaults to 3, not 0.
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
		public string myhzcolumns = "";
		public System.Drawing.Font myhzfont;
		public System.Drawing.Color myhzforecolor;
		public System.Drawing.Color myhzbackcolor;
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
		/// Null unless a caller assigns a TreeView. Code that reads it must allow for that.
		/// </summary>
		public System.Windows.Forms.TreeView myheader;
		/// <summary>
		/// The paper name, width and height have no initialiser. The string starts as null rather
		/// than "", and the two decimals start at 0m.
		/// </summary>
		public string papername;
		public decimal mypaperwidth;
		public decimal mypaperheight;
		/// <summary>
		/// The bool fields without an initialiser in this class default to false, the same as those
		/// set to false explicitly.
		/// </summary>
		public bool myisuseAPIprintDialog = false;
		/// <summary>
		/// All six table-title alignments and the sum alignment default to Near. Each is
		/// independent, so changing one leaves the others as they are.
		/// </summary>
		public System.Drawing.StringAlignment myTableTopLeftTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableTopMiddleTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableTopRightTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomLeftTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomMiddleTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment myTableBottomRightTitleAlign = StringAlignment.Near;
		public System.Drawing.StringAlignment mySumNumberAlign = StringAlignment.Near;
		/// <summary>
		/// Null unless assigned.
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
		/// Private and not initialised here, so it is null until assigned.
		/// </summary>
		private Ruler myp;
		/// <summary>
		/// myisusedoubleline, myouterborder and the two float spacings default to false and 0f. A
		/// width or spacing of 0 stays 0 until a caller sets it.
		/// </summary>
		public bool myisusedoubleline;
		public bool myouterborder;
		public System.Drawing.Color myouterbordercolor;
		public float myouterborderwidth;
		public float thedoublelinespace;
		public string myZDXtext;
		public System.Drawing.Font myZDXfont;
		public System.Drawing.Color myZDXtextcolor;
		public System.Drawing.Color myZDXlinecolor;
		/// <summary>
		/// DashStyle's zero value is Solid, so an unset line style draws solid.
		/// </summary>
		public System.Drawing.Drawing2D.DashStyle myZDXlinestyle;
		/// <summary>
		/// Defaults to 0f. There is no initialiser to place the line elsewhere.
		/// </summary>
		public float myZDXposition;
		public float myrowheight;
		/// <summary>
		/// The myEnableChange... flags have no initialiser and default to false, unlike the bool
		/// fields above that are set explicitly.
		/// </summary>
		public bool myEnableChangeScheme;
		/// <summary>
		/// Private, separate from the public schemefilename. The two are not kept in step by
		/// anything shown here.
		/// </summary>
		private string s_schemefilename;
		public bool NeedReadFangAn;
		/// <summary>
		/// The members are numbered 0 to 5 in declaration order: leftzdx = 0, middlezdx = 1,
		/// rightzdx = 2, topzdx = 3, middlezdy = 4, bottomzdx = 5. If these values are stored or
		/// cast as ints, inserting or reordering members changes the meaning of those stored
		/// values.
		/// </summary>
		public enum TheZDXTYPE
		{
			leftzdx = 0,
			middlezdx,
			rightzdx,
			topzdx,
			middlezdy,
			bottomzdx
		}
		/// <summary>
		/// default(TheZDXTYPE) is 0, which is leftzdx.
		/// </summary>
		public DataGridViewPrintSet.TheZDXTYPE myZDXtype = default(DataGridViewPrintSet.TheZDXTYPE);
		public bool myisdrawZDX = false;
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
		/// The report header and footer texts start as "", but their fonts start as null. Their
		/// colours start as Color.Empty, their alignments as Near and their spacings as 0f.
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
