/*
 * A small tool window holding a multiline, read-back log in a text box. The most recently
 * constructed instance becomes the static target of Log, and Log does nothing until one exists.
 * Each entry goes on top with a running number and a timestamp header, so the newest entry is
 * always first. Close requests are always cancelled, so the window and its text stay alive for
 * later Log calls.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace TaskQueue.Monitor
{
    public class TraceLogDialog : Form
    {
        /// <summary>
        /// Set by every constructor, so Log writes to the most recently created dialog.
        /// </summary>
        private static TraceLogDialog instance;
        private int count = 0;
        public TraceLogDialog()
        {
            InitializeComponent();
            instance = this;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Cancels every close, so the window stays alive and keeps its log for later calls.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Rewrites the whole text each call: a header with the count, the current time and 60
        /// dashes, then the message, then all earlier text.
        /// </summary>
        private void WriteLine(String message)
        {
            count++;
            String deck = textBox1.Text;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("-- {0} - {1} - {2}\r\n",count , DateTime.Now,new String('-',60));
            sb.AppendLine(message);
            sb.AppendLine(deck);
            textBox1.Text = sb.ToString();

        }
        public static void Log(String message)
        {
            if (instance == null)
                return;
            instance.WriteLine(message);
        }

        #region "Designer Stuff"
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(13, 13);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(448, 237);
            this.textBox1.TabIndex = 0;
            this.textBox1.WordWrap = false;
            // 
            // TraceLogDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(473, 262);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "TraceLogDialog";
            this.Text = "TraceLogDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        private TextBox textBox1;
        #endregion
    }
}
