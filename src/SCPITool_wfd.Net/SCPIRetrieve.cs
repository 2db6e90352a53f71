/*
 * Program entry point that shows the conversion form as a modal dialog on an STA thread.
 */
using System;
using Agilent.Vee.SCPITool;
using System.Windows.Forms;

namespace Agilent.Vee.SCPITool
{
    class SCPIRetrieve
    {
        [STAThread]
        static void Main(string[] args)
        {
            ConvertForm convertForm = new ConvertForm();
            convertForm.ShowDialog();
        }
    }
   
}
