/*
 * Splash window that KnobDemo.Main shows while the main form is being built; it only runs the
 * designer initialisation and disposes the designer's component container when disposed.
 */
using System.ComponentModel;

namespace KnobDemonstration
{
    public partial class SplashForm : CyveDex.Demonstrations.SplashForm
    {
        private System.ComponentModel.Container components = null;
        
        public SplashForm()
        {
            InitializeComponent();            
        }
        

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
