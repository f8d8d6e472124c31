/*
 * Provides one shared, borderless, topmost message form that fades out while drifting upward.
 * Callers set Info and ShowTime and enable timer1. Each 50 ms tick lowers a fade budget by 50,
 * moves the form up one pixel and sets Opacity to the fraction of the budget that remains.
 */
namespace Rule
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class frm_GameInfoBoard : Form
    {
        private static object obj = new object();
        private string m_Info = string.Empty;
        private double m_ShowTime = 0.0;
        public static int FormTop = 0;
        private static frm_GameInfoBoard m_GameInfoBoard = null;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Holds the remaining fade budget, which starts at ShowTime * 1000.
        /// </summary>
        private double m_Opacity = 0.0;
        private IContainer components;
        public Timer timer1;

        public frm_GameInfoBoard()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                if (this.timer1 != null)
                {
                    this.timer1.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            base.SuspendLayout();
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.label1.BackColor = System.Drawing.SystemColors.Highlight;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(255, 128, 0);
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(408, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "消息";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("宋体", 14f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.label2.Location = new System.Drawing.Point(0, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(408, 118);
            this.label2.TabIndex = 3;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            base.ClientSize = new System.Drawing.Size(300, 100);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            base.Name = "frm_GameInfoBoard";
            this.Opacity = 0.9;
            base.ShowInTaskbar = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GameInfoBoard";
            base.TopMost = true;
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The form hides on the tick after Opacity reaches 0.025 or less, because the check reads
        /// the value set on the previous tick. For example, with ShowTime 1.0 the first tick gives
        /// 950/1000 = 0.95, the twentieth gives 0, and the twenty-first hides the form.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.m_Opacity -= 50.0;
            base.Top--;
            if (base.Opacity <= 0.025)
            {
                base.Visible = false;
                this.timer1.Stop();
            }
            else
            {
                base.Opacity = this.m_Opacity / (this.m_ShowTime * 1000.0);
            }
        }

        /// <summary>
        /// Creates the form on the first call and returns that same instance afterwards.
        /// </summary>
        public static frm_GameInfoBoard GetInstance()
        {
            if (m_GameInfoBoard == null)
            {
                m_GameInfoBoard = new frm_GameInfoBoard();
            }
            return m_GameInfoBoard;
        }

        public string Info
        {
            set
            {
                lock (obj)
                {
                    this.label2.Text = value;
                }
            }
        }

        public double ShowTime
        {
            set
            {
                lock (obj)
                {
                    this.m_ShowTime = value;
                    // Resetting the budget here restarts the fade for each message.
                    this.m_Opacity = value * 1000.0;
                }
            }
        }
    }
}
