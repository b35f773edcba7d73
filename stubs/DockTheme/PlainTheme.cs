// Stands for a DockPanelSuite theme package (VS2005/VS2015 themes): plain panes with their own document tabs.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockTheme
{
    public class PlainTheme : ThemeBase
    {
        public PlainTheme()
        {
            Factory f = new Factory();
            Extender.DockPaneFactory = f;
            Extender.DockPaneStripFactory = f;
            Extender.DockPaneCaptionFactory = f;
            Extender.DockPaneSplitterControlFactory = f;
            Extender.WindowSplitterControlFactory = f;
            Extender.DockWindowFactory = f;
            Extender.FloatWindowFactory = f;
            Extender.AutoHideStripFactory = f;
            Extender.AutoHideWindowFactory = f;
            Extender.DockIndicatorFactory = f;
            Extender.DockOutlineFactory = f;
            Extender.PaneIndicatorFactory = f;
            Extender.PanelIndicatorFactory = f;
        }

        class Factory : DockPanelExtender.IDockPaneFactory, DockPanelExtender.IDockPaneStripFactory,
            DockPanelExtender.IDockPaneCaptionFactory, DockPanelExtender.IDockPaneSplitterControlFactory,
            DockPanelExtender.IWindowSplitterControlFactory, DockPanelExtender.IDockWindowFactory,
            DockPanelExtender.IFloatWindowFactory, DockPanelExtender.IAutoHideStripFactory,
            DockPanelExtender.IAutoHideWindowFactory, DockPanelExtender.IDockIndicatorFactory,
            DockPanelExtender.IDockOutlineFactory, DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPane CreateDockPane(IDockContent content, DockState visibleState, bool show) { return new Pane(content, visibleState, show); }
            public DockPane CreateDockPane(IDockContent content, FloatWindow floatWindow, bool show) { return new Pane(content, floatWindow, show); }
            public DockPane CreateDockPane(IDockContent content, DockPane previousPane, DockAlignment alignment, double proportion, bool show) { return new Pane(content, previousPane, alignment, proportion, show); }
            public DockPane CreateDockPane(IDockContent content, Rectangle floatWindowBounds, bool show) { return new Pane(content, floatWindowBounds, show); }
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new TabStrip(pane); }
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new Caption(pane); }
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
            public SplitterBase CreateSplitterControl(ISplitterHost host) { return new SplitterBase(); }
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) { return new Window(dockPanel, dockState); }
            public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane) { return new Float(dockPanel, pane); }
            public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds) { return new Float(dockPanel, pane, bounds); }
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new DockPanel.AutoHideWindowControl(panel); }
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
            public DockOutlineBase CreateDockOutline() { return new Outline(); }
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new Indicator(); }
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new Indicator(); }
        }

        class Pane : DockPane
        {
            public Pane(IDockContent c, DockState s, bool show) : base(Detach(c), s, show) { }
            public Pane(IDockContent c, FloatWindow w, bool show) : base(Detach(c), w, show) { }
            public Pane(IDockContent c, DockPane p, DockAlignment a, double r, bool show) : base(Detach(c), p, a, r, show) { }
            public Pane(IDockContent c, Rectangle b, bool show) : base(Detach(c), b, show) { }

            //窗体先设了 MdiParent 时, 库会把 MdiParent 置空; Mono 此时若窗体尺寸随边框变化会出错,
            //故先去掉边框(停靠后窗体本就无边框)
            private static IDockContent Detach(IDockContent c)
            {
                Form f = c.DockHandler.Form;
                if (f.MdiParent != null && f.FormBorderStyle != FormBorderStyle.None)
                    f.FormBorderStyle = FormBorderStyle.None;
                return c;
            }
        }

        class Window : DockWindow
        {
            public Window(DockPanel p, DockState s) : base(p, s) { }
        }

        class Float : FloatWindow
        {
            public Float(DockPanel p, DockPane pane) : base(p, pane) { }
            public Float(DockPanel p, DockPane pane, Rectangle b) : base(p, pane, b) { }
        }

        class Caption : DockPaneCaptionBase
        {
            public Caption(DockPane pane) : base(pane) { }
            protected override int MeasureHeight() { return Font.Height + 6; }
            /// <summary>
            /// Paints only the caption text; the library's theme captions also carry close,
            /// auto-hide and options buttons, which this one lacks.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, ClientRectangle);
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, new Rectangle(4, 0, Width - 4, Height), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
        }

        //文档页标签: 每个窗体一个标签, 点击切换
        class TabStrip : DockPaneStripBase
        {
            public TabStrip(DockPane pane) : base(pane) { }

            private Rectangle TabRect(int index)
            {
                int x = 2;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    int w = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? "", Font).Width + 16;
                    if (i == index) return new Rectangle(x, 2, w, Height - 2);
                    x += w + 2;
                }
                return Rectangle.Empty;
            }

            protected override int MeasureHeight() { return Font.Height + 10; }
            /// <summary>
            /// Does nothing in this stub, whereas the library's document strips scroll so that the
            /// given tab comes into view.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content) { }
            protected override Rectangle GetTabBounds(Tab tab) { return TabRect(Tabs.IndexOf(tab)); }

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++)
                    if (TabRect(i).Contains(point)) return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(TabRect(index)));
                path.AddRectangle(DockPane.RectangleToScreen(DockPane.DisplayingRectangle));
                return path;
            }

            protected override void OnRefreshChanges() { Invalidate(); }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    Rectangle r = TabRect(i);
                    bool active = Tabs[i].Content == DockPane.ActiveContent;
                    e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, r);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height);
                    TextRenderer.DrawText(e.Graphics, Tabs[i].Content.DockHandler.TabText, Font, r, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
            }
        }

        class AutoHideStrip : AutoHideStripBase
        {
            public AutoHideStrip(DockPanel panel) : base(panel) { }
            protected override int MeasureHeight() { return Font.Height + 6; }
            /// <summary>
            /// Always null, so auto-hidden windows get no clickable tabs here; the library's strips
            /// return the content whose tab is under the point.
            /// </summary>
            protected override IDockContent HitTest(Point point) { return null; }
            protected override Rectangle GetTabBounds(Tab tab) { return Rectangle.Empty; }
            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                SendToBack();      //Mono 不支持子控件 Region
            }
        }

        class Outline : DockOutlineBase
        {
            /// <summary>
            /// No drag outline is shown in this stub, whereas the library's themes display an
            /// outline of the drop position while a window is dragged.
            /// </summary>
            protected override void OnShow() { }
            protected override void OnClose() { }
        }

        class Indicator : Control, DockPanel.IPaneIndicator, DockPanel.IPanelIndicator
        {
            public DockStyle Status { get; set; }
            public GraphicsPath DisplayingGraphicsPath
            {
                get { GraphicsPath p = new GraphicsPath(); p.AddRectangle(ClientRectangle); return p; }
            }
            public DockStyle HitTest(Point pt)
            {
                // Any point inside the visible control gives Fill, unlike the library's
                // indicators, which return the side of the arrow under the pointer.
                return Visible && ClientRectangle.Contains(PointToClient(pt)) ? DockStyle.Fill : DockStyle.None;
            }
        }
    }
}
