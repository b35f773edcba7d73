using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Runs a test body on an STA thread with a message loop, and answers the modal dialogs the code under test
	/// opens: queued answers in order, message boxes recorded and confirmed.
	/// </summary>
	public static class Ui
	{
		private static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
		public static readonly List<string> Messages = new List<string>();
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		// Mono's file dialogs open in the folder kept in ~/.mono/mwf_config; where an earlier run's folder is gone,
		// the dialog stops on a message box while the answer runs, so every run starts without that file.
		static Ui()
		{
			File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config"));
		}

		public static void Run(Action body)
		{
			Exception err = null;
			bool ran = false;
			Messages.Clear();
			Thread t = new Thread(() =>
			{
				try
				{
					Form host = new Form { ShowInTaskbar = false, Size = new Size(10, 10) };
					HashSet<Form> seen = new HashSet<Form>();
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += (s, e) =>
					{
						foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						{
							if (!f.Modal || !f.Visible || seen.Contains(f))
								continue;
							seen.Add(f);
							EventHandler hidden = null;
							hidden = (s2, e2) =>
							{
								seen.Remove(f);
								f.VisibleChanged -= hidden;
							};
							f.VisibleChanged += hidden;
							FieldInfo text = f.GetType().GetField("msgbox_text", Any);
							if (text != null)
							{
								Messages.Add((string)text.GetValue(f));
								MessageBoxButtons buttons = Get<MessageBoxButtons>(f, "msgbox_buttons");
								Call(f, buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? "YesClick" : "OkClick", null, EventArgs.Empty);
							}
							else if (answers.Count > 0)
								answers.Dequeue()(f);
							else
								f.DialogResult = DialogResult.Cancel;
						}
					};
					host.Shown += (s, e) => host.BeginInvoke(new Action(() =>
					{
						try
						{
							ran = true;
							body();
						}
						catch (Exception ex)
						{
							err = ex;
						}
						timer.Stop();
						host.Close();
					}));
					timer.Start();
					Application.Run(host);
				}
				catch (Exception ex)
				{
					err = ex;
				}
			}) { IsBackground = true };
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			// a body that never ends fails its test instead of stopping the whole run
			if (!t.Join(TimeSpan.FromMinutes(3)))
				throw new TimeoutException("the test body did not end within 3 minutes; messages: " + string.Join(" | ", Messages));
			answers.Clear();
			if (err != null)
				throw new Exception(err.Message, err);
			if (!ran)
				throw new Exception("the message loop ended before the test body ran");
		}

		public static object Get(object o, string name)
		{
			Type t = o.GetType();
			while (t.GetField(name, Any) == null)
				t = t.BaseType;
			return t.GetField(name, Any).GetValue(o);
		}

		public static T Get<T>(object o, string name)
		{
			return (T)Get(o, name);
		}

		public static object Call(object o, string name, params object[] args)
		{
			Type t = o.GetType();
			MethodInfo m;
			while ((m = t.GetMethods(Any).FirstOrDefault(x => x.Name == name && (args.Length == 0 || x.GetParameters().Length == args.Length))) == null)
				t = t.BaseType;
			return m.Invoke(o, m.GetParameters().Length == 2 && args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);
		}

		private static object Owner(Form f)
		{
			return f.GetType().GetField("owner", Any).GetValue(f);
		}

		/// <summary>The next modal form is handled by a.</summary>
		public static void Answer(Action<Form> a)
		{
			answers.Enqueue(a);
		}

		/// <summary>The next common colour dialog chooses c.</summary>
		public static void Color(Color c)
		{
			answers.Enqueue(f =>
			{
				ColorDialog d = (ColorDialog)Owner(f);
				d.Color = c;
				Call(d, "OnClickOkButton", null, EventArgs.Empty);
			});
		}

		/// <summary>The next font dialog chooses font's family and size in its lists, as a user does.</summary>
		public static void Font(Font font)
		{
			answers.Enqueue(f =>
			{
				FontDialog d = (FontDialog)Owner(f);
				ListBox family = Get<ListBox>(d, "fontListBox"), size = Get<ListBox>(d, "fontsizeListBox");
				family.SelectedIndex = family.FindStringExact(font.Name);
				size.SelectedIndex = size.FindStringExact(font.Size.ToString());
				Call(d, "OnClickOkButton", null, EventArgs.Empty);
			});
		}

		/// <summary>The next open or save dialog picks path.</summary>
		public static void PickFile(string path)
		{
			answers.Enqueue(f =>
			{
				object d = Owner(f);
				Get<ComboBox>(d, "fileNameComboBox").Text = path;
				Call(d, "OnClickOpenSaveButton", null, EventArgs.Empty);
			});
		}

		/// <summary>The next input box answers text.</summary>
		public static void Input(string text)
		{
			answers.Enqueue(f =>
			{
				Control[] all = f.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).ToArray();
				all.OfType<TextBox>().First().Text = text;
				f.DialogResult = DialogResult.OK;
			});
		}
	}
}
