/*
 * Provides an empty Windows Forms user control with two read-only properties that return fixed
 * strings, an info text and a version text, for a host to read. Beyond that it only disposes its
 * component container.
 */
namespace WebPrint
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class API : UserControl
    {
        private IContainer components;

        public API()
        {
            InitializeComponent();
        }

        public string Info
        {
            get
            {
                return "示例公司报表插件";
            }
        }

        public string Version
        {
            get
            {
                return "1.1(2014-10-17)";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            base.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
