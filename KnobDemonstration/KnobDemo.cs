/*
 * Main form of a knob-control demonstration, plus the program's entry point, which shows a splash
 * window and builds this form on the first idle pass of the message loop. The constructor
 * registers named simulated and variable channels in the inherited configuration. It then binds
 * each knob, dial and display to those channels, either by name through Source and Destination or
 * directly through channel objects, connects them, and loads the HTML help pages. Selecttab
 * connects the panel-tab knobs while that tab is selected, disconnects them otherwise, and fixes
 * or restores the window size; Demo_Resize lays out the tab control and info panels. The show-info
 * buttons use their own text as toggle state, and channels dragged from the list view rebind the
 * drag-and-drop knob.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using CyveDex.Demonstration;

namespace KnobDemonstration{	
	public partial class KnobDemo : CyveDex.Demonstrations.DemoForm
	{
		// Declare all module-level controls;
		internal System.Windows.Forms.GroupBox groupBox3;
		internal System.Windows.Forms.Label label1;
		internal System.Windows.Forms.Label label2;
		internal System.Windows.Forms.Label label3;
		internal System.Windows.Forms.Label label4;
		internal System.Windows.Forms.Label label5;
		internal System.Windows.Forms.Label label6;
		internal System.Windows.Forms.ColumnHeader columnHeader1;
		internal System.Windows.Forms.ColumnHeader columnHeader2;
		internal System.Windows.Forms.ColumnHeader columnHeader3;
		internal System.Windows.Forms.ToolTip toolTip;
		internal System.Windows.Forms.Button cmdShowStdKnobInfo;
		internal System.Windows.Forms.Button cmdShowProperties;
		internal System.Windows.Forms.GroupBox groupStdKnobInfo;
		private AxSHDocVw.AxWebBrowser browseStdKnobInfo;
		internal System.Windows.Forms.GroupBox groupKnobProperties;
		internal System.Windows.Forms.CheckBox chkenableThresholds;
		internal System.Windows.Forms.RadioButton optShapeRoundedRectangle;
		internal System.Windows.Forms.RadioButton optShapeRectangle;
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.GroupBox groupConnectionInfo;
		private AxSHDocVw.AxWebBrowser browseConnectionInfo;
		internal System.Windows.Forms.Button cmdShowConnectionInfo;
		private CyveDex.Controls.Knob OutputKnob;
		private System.Windows.Forms.ListView listViewChannels;
		private CyveDex.Controls.Knob DragDropKnob;
		internal System.Windows.Forms.GroupBox groupDragDropInfo;
		private AxSHDocVw.AxWebBrowser browseDragDropInfo;
		internal System.Windows.Forms.Button cmdShowDragDropInfo;
		internal System.Windows.Forms.TabPage tabknobStandard;
		internal System.Windows.Forms.TabPage tabConnection;
		internal System.Windows.Forms.TabPage tabDragDrop;
		internal System.Windows.Forms.TabPage tabPanel;
		internal CyveDex.Controls.Knob KnobEngineSpeed;
		internal CyveDex.Controls.Knob KnobCurrent;
		internal CyveDex.Controls.Knob KnobOilPressure;
		internal CyveDex.Controls.Knob KnobVolts;
		internal CyveDex.Controls.Knob KnobRoomTemp;
		internal CyveDex.Controls.Knob KnobSetFlow;
		internal CyveDex.Controls.Knob KnobFuelFlow;
		/// <summary>
		/// Held statically so the static idle handler can close the splash once the main form is
		/// up; it is set back to null afterwards.
		/// </summary>
		private static SplashForm splashForm;
		internal System.Windows.Forms.Label label7;
		internal System.Windows.Forms.ColumnHeader Min;
		internal System.Windows.Forms.ColumnHeader Max;
		internal CyveDex.Controls.Knob InputKnob;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		internal System.Windows.Forms.Label label8;
		internal System.Windows.Forms.Label label23;
		private System.Windows.Forms.CheckBox chkManualInput;
		internal System.Windows.Forms.Label lblDragDropUnits;
		internal System.Windows.Forms.Label lblDragDropDesc;
		private CyveDex.Controls.Dial dialDragDrop;
		internal System.Windows.Forms.Label label9;
		internal System.Windows.Forms.Label label10;
		internal System.Windows.Forms.Label label11;
		internal System.Windows.Forms.Label label12;
		internal System.Windows.Forms.Label label13;
		internal System.Windows.Forms.Label label14;
		internal System.Windows.Forms.Label label15;
		internal System.Windows.Forms.Label label16;
		internal System.Windows.Forms.Label label17;
		internal System.Windows.Forms.Label label18;
		internal System.Windows.Forms.Label label19;
		internal System.Windows.Forms.Label label20;
		internal System.Windows.Forms.Label label21;
		internal System.Windows.Forms.Label label22;
		internal System.Windows.Forms.Label lbldialDragDropUnits;
		internal System.Windows.Forms.Label lbldialDragDropDesc;
		private System.Windows.Forms.GroupBox groupBox2;
		internal System.Windows.Forms.RadioButton optBorderStyleRaised;
		internal System.Windows.Forms.RadioButton optBorderStyleRoundedwithInset;
		internal System.Windows.Forms.RadioButton optBorderStyleRounded;
		internal System.Windows.Forms.RadioButton optBorderStyleShadedwithInset;
		internal System.Windows.Forms.RadioButton optBorderStyleShaded;
		internal System.Windows.Forms.RadioButton optBorderStyleFlat;
		internal System.Windows.Forms.RadioButton optBorderStyleEditBox;
		internal System.Windows.Forms.RadioButton optBorderStyleIndented;
		internal System.Windows.Forms.RadioButton optBorderStyleNone;		
		internal CyveDex.Controls.Knob knobStandard;
		internal System.Windows.Forms.RadioButton optShapeEllipse;
		private System.Windows.Forms.PropertyGrid propertiesGridKnob;
		private CyveDex.Controls.Display displayProperties;
		private CyveDex.Controls.Display displayInput;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Button cmdViewCode;
		/// <summary>
		/// Message-loop context started in Main without a main form; AppIdle assigns the form
		/// later, and from then on closing that form ends the loop.
		/// </summary>
		private static ApplicationContext context;

		public KnobDemo()
		{
			// Controls must exist before the code below sets their channels and passes them to
			// helpers.
			InitializeComponent();

			//'---------------
			//' Standard knob
			//'---------------

			// Configure knob.
			configuration.Children.Add("Sinewave", new CyveDex.Servers.Simulate.SineWave());
			// Each channel is added under a name, then fetched back by that name and cast to its
			// concrete type so its waveform settings can be changed; the same name is what Source
			// and Destination strings refer to later.
			CyveDex.Servers.Simulate.SineWave Sinewave = (CyveDex.Servers.Simulate.SineWave) configuration.Children.GetObject("Sinewave");
			Sinewave.Period = 3;
			Sinewave.Maximum = 100;
			Sinewave.Minimum = 0;		

			// Bound by name, so the knob reads the 3-second, 0-to-100 sine wave registered above.
			this.knobStandard.Source = "Sinewave";

			// Create destination channel.
			CyveDex.Logic.Channels.NumericVariable setpoint = new CyveDex.Logic.Channels.NumericVariable();
			configuration.Children.Add("KnobDestination", setpoint);
			// The knob writes its value to the KnobDestination variable and displayProperties
			// reads that same variable, so moving the knob shows up on the display.
			this.knobStandard.Destination = "KnobDestination";
			displayProperties.Source = "KnobDestination";

			//'Configure Input knob
			configuration.Children.Add("InputKnob", new CyveDex.Logic.Channels.NumericVariable());
			CyveDex.Logic.Channels.NumericVariable Input = (CyveDex.Logic.Channels.NumericVariable) configuration.Children.GetObject("InputKnob");
			Input.Format = "N";
			Input.DecimalDigits = 3;
			Input.Maximum = 100;
            // These four bindings pass the channel object itself rather than a name: InputKnob
            // writes Input, OutputKnob reads it, and displayInput both reads and writes it.
            this.InputKnob.DestinationChannel = Input;
            this.OutputKnob.SourceChannel = Input;
            this.displayInput.DestinationChannel = Input;
            this.displayInput.SourceChannel = Input;
            
			this.InputKnob.Value = 0.5;

			// Set initial state of properties.
			enableThresholds(this.chkenableThresholds.Checked, this.knobStandard.Scale);
			
		
			
			// Set initial state of properties.			
			setShape(this.optShapeEllipse, this.knobStandard);			
			// Each shape option is passed in turn with knobStandard to the same helper that the
			// setShape(object, EventArgs) event wrapper forwards to.
			setShape(this.optShapeRectangle, this.knobStandard);			
			setShape(this.optShapeRoundedRectangle, this.knobStandard);			

			// Same pattern for the border-style options: each option goes with knobStandard to the
			// helper that the setBorderStyle(object, EventArgs) wrapper also uses.
			setBorderStyle(this.optBorderStyleNone, this.knobStandard);
			setBorderStyle(this.optBorderStyleFlat, this.knobStandard);
			setBorderStyle(this.optBorderStyleRaised, this.knobStandard);
			setBorderStyle(this.optBorderStyleIndented, this.knobStandard);
			setBorderStyle(this.optBorderStyleEditBox, this.knobStandard);
			setBorderStyle(this.optBorderStyleRaised, this.knobStandard);
			setBorderStyle(this.optBorderStyleShaded, this.knobStandard);
			setBorderStyle(this.optBorderStyleShadedwithInset, this.knobStandard);
			setBorderStyle(this.optBorderStyleRounded, this.knobStandard);
			setBorderStyle(this.optBorderStyleRoundedwithInset, this.knobStandard);

			// Runs the tab handler once with null arguments, which it does not read, so the panel
			// knobs' connection and the window size match the tab selected at start-up.
			this.Selecttab(null, null);

			//'---------------------
			//' Display Panel Image
			//'---------------------
			// Setup Channels

			#region Configure Engine Speed Knob
			configuration.Children.Add("Engine Speed", new CyveDex.Servers.Simulate.SineWave());
			// Sinewave is reused for each sine channel; every block re-fetches it under its new
			// name before changing settings, so earlier channels keep their own values.
			Sinewave = (CyveDex.Servers.Simulate.SineWave) configuration.Children.GetObject("Engine Speed");
			Sinewave.Maximum = 800.0;
			Sinewave.Period = 2;
			Sinewave.Phase = 5;			
			// Passes the channel, a name, the scale range 0 to 800, a description, units and the
			// channel list view that listViewChannels_MouseDown later drags items from.
			ConfigureChannelDetails(Sinewave, "Engine Speed", 0, 800, "Engine Speed", "rpm", this.listViewChannels);
			#endregion Configure Engine Speed Knob

			#region Configure Oil Pressure Knob
			configuration.Children.Add("Oil Pressure", new CyveDex.Servers.Simulate.SawToothWave());
			CyveDex.Servers.Simulate.SawToothWave SawTooth = (CyveDex.Servers.Simulate.SawToothWave) configuration.Children.GetObject("Oil Pressure");
			SawTooth.Maximum = 100;
			SawTooth.Period = 5;
			SawTooth.Phase = 10;
			ConfigureChannelDetails(SawTooth, "Oil Pressure", 0, 100, "Oil Pressure", "kPa g", this.listViewChannels);
			#endregion Configure Oil Pressure Knob

			#region Configure Room Temperature Channels
			configuration.Children.Add("Room Temperature", new CyveDex.Servers.Simulate.SineWave());
			Sinewave = (CyveDex.Servers.Simulate.SineWave) configuration.Children.GetObject("Room Temperature");
			Sinewave.Maximum = 35.5;
			Sinewave.Minimum = 19.5;
			Sinewave.Period = 20;
			Sinewave.Phase = 7;
			ConfigureChannelDetails(Sinewave, "Room Temperature", 0, 100, "Room Temperature", "°C", this.listViewChannels);
			#endregion Configure Room Temperature Channels

			#region Configure Current Channels
			configuration.Children.Add("Current", new CyveDex.Servers.Simulate.TriangleWave());
			CyveDex.Servers.Simulate.TriangleWave Triangle = (CyveDex.Servers.Simulate.TriangleWave) configuration.Children.GetObject("Current");
			Triangle.Maximum = 100;
			Triangle.Period = 20;
			ConfigureChannelDetails(Triangle, "Current", 0, 100, "Current", "mA", this.listViewChannels);
			#endregion Configure Current Channels


			#region Configure Volts Channels
			configuration.Children.Add("Volts", new CyveDex.Servers.Simulate.SineWave());
			Sinewave = (CyveDex.Servers.Simulate.SineWave) configuration.Children.GetObject("Volts");
			Sinewave.Period = 5;
			Sinewave.Maximum = 100;
			ConfigureChannelDetails(Sinewave, "Volts", 0, 100, "Volts", "V", this.listViewChannels);
			#endregion Configure Volts Channels

			#region Create Fuel Flow Setpoint [link]
			configuration.Children.Add("FuelFlowSetpoint", new CyveDex.Logic.Channels.NumericVariable());
			CyveDex.Logic.Channels.NumericVariable setFlow = (CyveDex.Logic.Channels.NumericVariable) configuration.Children.GetObject("FuelFlowSetpoint");
			#endregion Create Fuel Flow Setpoint [link]

			#region Create Noise Function
			configuration.Children.Add("Noise", new CyveDex.Servers.Simulate.Noise());
			CyveDex.Servers.Simulate.Noise Noise = (CyveDex.Servers.Simulate.Noise) configuration.Children.GetObject("Noise");	
			Noise.Maximum = 3.0;
			#endregion Create Noise Function

			#region  Create Fuel Flow
			// Fuel Flow is an expression channel whose text names FuelFlowSetpoint, so the value
			// KnobSetFlow writes to that setpoint is what KnobFuelFlow reads back.
			configuration.Children.Add("Fuel Flow", new CyveDex.Logic.Channels.NumericExpression());
			CyveDex.Logic.Channels.NumericExpression Fuel = (CyveDex.Logic.Channels.NumericExpression) configuration.Children.GetObject("Fuel Flow");
			ConfigureChannelDetails(Fuel, "Fuel Flow", 0, 100, "Fuel Flow", "Kg / Hr", this.listViewChannels);
			
			// Set formula
			Fuel.Text = "FuelFlowSetpoint";
			#endregion Create Fuel Flow

			// Set up link
			KnobSetFlow.Destination = "FuelFlowSetpoint";

			// Set up channels
			KnobCurrent.Source = "Current";
			// The panel knobs are only bound by name here; Selecttab connects and disconnects them
			// according to the selected tab.
			KnobEngineSpeed.Source = "Engine Speed";			
			KnobOilPressure.Source = "Oil Pressure";			
			KnobRoomTemp.Source = "Room Temperature";			
			KnobVolts.Source = "Volts";			
			KnobFuelFlow.Source = "Fuel Flow";			


			//'--------------------------------------------------
			//' KnobDragDrop - connect to dragged channel.
			//'--------------------------------------------------
			configuration.Children.Add("dialDragDropLinkChannel", new CyveDex.Channels.NumericChannel());
			// Plain numeric channel used as a link: DragDropKnob writes into it and the dial's
			// needle reads it, so the dial follows the knob whatever source is dropped on the
			// knob.
			CyveDex.Channels.NumericChannel LinkChannel = (CyveDex.Channels.NumericChannel) configuration.Children.GetObject("dialDragDropLinkChannel");

			// Listed for dragging as Manual Input with a 0 to 100 range and no units.
			ConfigureChannelDetails(LinkChannel, "Manual Input", 0, 100, "Manual Input", "", this.listViewChannels);

			// Link channel to KnobDragDrop control
			this.DragDropKnob.DestinationChannel = LinkChannel;
			this.dialDragDrop.Needle.SourceChannel = LinkChannel;
			this.dialDragDrop.TopText = "";
			this.dialDragDrop.BottomText = "";

			// Three extra sawtooth sources with periods 1, 10 and 30 and a maximum of 100; they
			// are registered by name only and are not passed to ConfigureChannelDetails.
			configuration.Children.Add("MultiInput1", new CyveDex.Servers.Simulate.SawToothWave());
			SawTooth = (CyveDex.Servers.Simulate.SawToothWave) configuration.Children.GetObject("MultiInput1");
			SawTooth.Maximum = 100;
			SawTooth.Period = 1;

			configuration.Children.Add("MultiInput2", new CyveDex.Servers.Simulate.SawToothWave());
			SawTooth = (CyveDex.Servers.Simulate.SawToothWave) configuration.Children.GetObject("MultiInput2");
			SawTooth.Maximum = 100;
			SawTooth.Period = 10;

			configuration.Children.Add("MultiInput3", new CyveDex.Servers.Simulate.SawToothWave());
			SawTooth = (CyveDex.Servers.Simulate.SawToothWave) configuration.Children.GetObject("MultiInput3");
			SawTooth.Maximum = 100;
			SawTooth.Period = 30;

			//'-------------------
			//' Connect Objects
			//'-------------------			
			knobStandard.Connect();
			// Connection order is knobStandard, then the whole configuration, then
			// displayProperties; every channel above is added before configuration.Connect runs.
			this.configuration.Connect();
			this.displayProperties.Connect();

			// Load HTML
			Object Zero = 0;
			Object EmptyParam = "";

			// Standard Knob info
			browseStdKnobInfo.Navigate(System.Windows.Forms.Application.StartupPath + "\\StandardKnobInfo.htm", 
				ref Zero, ref EmptyParam, ref EmptyParam, ref EmptyParam);

			// Each help page is a file beside the executable, located through
			// Application.StartupPath.
			browseConnectionInfo.Navigate(System.Windows.Forms.Application.StartupPath + "\\InputKnobInfo.htm", 
				ref Zero, ref EmptyParam, ref EmptyParam, ref EmptyParam);

			browseDragDropInfo.Navigate(System.Windows.Forms.Application.StartupPath + "\\DragDropInfo.htm", 
				ref Zero, ref EmptyParam, ref EmptyParam, ref EmptyParam);

			// Load PropertyGrids
			configurePropertyGrid(this.propertiesGridKnob);
	

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit Dispose, not from the finalizer path, and
			// only when the designer created it.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Windows Forms and the ActiveX web browser controls need a single-threaded apartment on
		/// the UI thread.
		/// </summary>
		[STAThread]
		private static void Main(string[] cmd) 
		{
			context = new ApplicationContext();
			// The main form is not built here; AppIdle builds it once the loop runs, so the splash
			// can paint first.
			Application.Idle += new EventHandler(AppIdle);
			SplashForm sf = new SplashForm();
			KnobDemonstration.KnobDemo.splashForm = sf;
			// Shown at 1 by 1 first, then resized to its first child control, so that child's size
			// sets the splash size.
			sf.Size = new Size(1, 1);
			sf.Show();
			sf.Size = sf.Controls[0].Size;
			Screen screen = Screen.FromControl(sf);
			// Centred in the working area: for a 1920 by 1040 area and a 400 by 300 splash, Left
			// is 960 - 200 = 760 and Top is 520 - 150 = 370.
			sf.Left = (screen.WorkingArea.Width / 2) - (sf.Width / 2);
			sf.Top = (screen.WorkingArea.Height / 2) - (sf.Height / 2);
			Application.Run(context);			
		}

		private static void AppIdle(object sender, System.EventArgs e) 
		{
			// MainForm is null only before the first pass, so the form is built once.
			if (context.MainForm == null) 
			{
				// Unsubscribed before building the form so idle events during construction or Show
				// cannot re-enter; removing a new delegate works because delegates for the same
				// static method compare equal.
				Application.Idle -= new System.EventHandler(AppIdle);
				int tickCount = Environment.TickCount;
				context.MainForm = new KnobDemo();
				((Form)context.MainForm).Show();			
			
				// Keeps the splash up at least 2000 ms from the start of form construction: if
				// building and showing take 600 ms it sleeps 1400 ms; at 2500 ms the difference is
				// negative and there is no sleep. The sleep blocks the UI thread.
				int difference = 2000 - (Environment.TickCount - tickCount);
				if (difference > 0) 
				{
					Thread.Sleep(difference);
				}
				// Closed only after the main form is shown, then the static reference is dropped.
				splashForm.Close();
				KnobDemonstration.KnobDemo.splashForm = null;
			}
		}


		#region Object Control Event Methods

		private void setShape(object sender, System.EventArgs e)
		{
            // Event wrapper: the shape radio button that raised the event is passed with
            // knobStandard to the shared helper.
            setShape(sender, this.knobStandard);
		}
		private void Selecttab(object sender, System.EventArgs e)
		{
			// On any tab other than the panel, the seven panel knobs are disconnected so their
			// channels are not read while hidden.
			if (tabControl.SelectedTab != tabPanel)
			{
				KnobSetFlow.Disconnect();
				KnobCurrent.Disconnect();
				KnobEngineSpeed.Disconnect();
				KnobOilPressure.Disconnect();
				KnobRoomTemp.Disconnect();
				KnobVolts.Disconnect();
				KnobFuelFlow.Disconnect();

				this.MaximizeBox = true;
				// bDisplayInfo decides the layout off the panel: with the info area shown, the
				// saved pre-panel size is restored and the window becomes resizable; otherwise the
				// window shrinks to its minimum size.
				if (bDisplayInfo == true)
				{					
					// A width above 1 means a size was saved on entering the panel; zeroing it
					// makes the restore happen once, e.g. 900 by 600 is saved, restored on
					// leaving, and not applied again until the panel is entered anew.
					if (iBeforePanelWidth > 1)
					{
						this.Width = iBeforePanelWidth;
						this.Height = iBeforePanelHeight;
						iBeforePanelWidth = 0;
					}	
					this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
					
				}
				else
				{
					this.Width = this.MinimumSize.Width;
					this.Height = this.MinimumSize.Height;
				}
				
			}


			// A separate if rather than else, but its condition is the negation of the first, so
			// exactly one branch runs.
			if (tabControl.SelectedTab == tabPanel)
			{
				KnobSetFlow.Connect();
				KnobCurrent.Connect();
				KnobEngineSpeed.Connect();
				KnobOilPressure.Connect();
				KnobRoomTemp.Connect();
				KnobVolts.Connect();
				KnobFuelFlow.Connect();

				this.WindowState = System.Windows.Forms.FormWindowState.Normal;
				// The panel uses a fixed 760 by 480 window; the current size is saved only when it
				// differs, so entering at that size leaves the saved size untouched.
				if (this.Height != 480 || this.Width != 760)
				{
					iBeforePanelHeight = this.Height;
					iBeforePanelWidth = this.Width;
					this.Height = 480;
					this.Width = 760;
				}
				// Fixed border and no maximize box keep the panel at that size until another tab
				// is chosen.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.MaximizeBox = false;


				
			}
		}
		private void chkenableThresholds_CheckedChanged(object sender, System.EventArgs e)
		{
			// Re-applies the threshold setting to the knob's scale on each checkbox change, as the
			// constructor does at start-up.
			enableThresholds(this.chkenableThresholds.Checked, this.knobStandard.Scale);
		}
		private void setBorderStyle(object sender, System.EventArgs e)
		{
			// Event wrapper: the border-style radio button that raised the event is passed with
			// knobStandard to the shared helper.
			setBorderStyle(sender, this.knobStandard);
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


		#endregion


		protected override void Demo_Resize(object sender, System.EventArgs e)
		{
			// With the info area hidden, the height is pinned to the minimum, so only the width
			// follows a user resize.
			if (bDisplayInfo == false)
				this.Height = this.MinimumSize.Height;

			// Set the tabcontrol width and height
			this.tabControl.Width = this.Width - 25;
			// For a 760 by 480 form and a 23-pixel close button, the tab control becomes 735 wide
			// and 480 - 55 - 23 = 402 high.
			this.tabControl.Height = this.Height - 55 - this.cmdClose.Height;
			
			// The close button is right-aligned with the tab control and placed 10 pixels below
			// it.
			this.cmdClose.Left = this.tabControl.Left + this.tabControl.Width - this.cmdClose.Width;
			this.cmdClose.Top = this.tabControl.Top + this.tabControl.Height + 10;

			// Laid out only when the tab control is wider than the panel's current left edge; for
			// a 735 by 402 tab control the group sits at Left 368, Top 8, sized 735 - 368 - 15 =
			// 352 by 402 - 8 - 35 = 359, and its browser is 337 by 334.
			if (this.tabControl.Width > this.groupStdKnobInfo.Left)
			{
				this.groupStdKnobInfo.Top = 8;
				this.groupStdKnobInfo.Left = 368;
				this.groupStdKnobInfo.Width = this.tabControl.Width - this.groupStdKnobInfo.Left - 15;
				this.groupStdKnobInfo.Height = this.tabControl.Height - this.groupStdKnobInfo.Top - 35;			
				this.browseStdKnobInfo.Width = this.groupStdKnobInfo.Width - 15;
				this.browseStdKnobInfo.Height = this.groupStdKnobInfo.Height - 25;
				
				// The standard-info group and its browser are the template; the other panels and
				// their inner controls copy that geometry through MatchControlAspect.
				MatchControlAspect(this.groupKnobProperties, this.groupStdKnobInfo);
				MatchControlAspect(this.propertiesGridKnob, this.browseStdKnobInfo);

				MatchControlAspect(this.groupConnectionInfo, this.groupStdKnobInfo);
				MatchControlAspect(this.browseConnectionInfo, this.browseStdKnobInfo);

				MatchControlAspect(this.groupDragDropInfo, this.groupStdKnobInfo);
				MatchControlAspect(this.browseDragDropInfo, this.browseStdKnobInfo);
				

			}
		}


		#region Show Info code

		private void cmdShowProperties_Click(object sender, System.EventArgs e)
		{
			// The button's own text is the toggle state: ">>" means the properties panel is closed
			// and is to be opened.
			if (this.cmdShowProperties.Text == "Properties >>")
			{
				this.groupStdKnobInfo.Visible = false;
				this.groupKnobProperties.Visible = true;
				// Tag "Visible" records that the properties panel, not the information page, is
				// open; UpdateInformationButtonLabels reads it.
				this.groupKnobProperties.Tag = "Visible";
				this.cmdShowProperties.Text = "Properties <<";
				this.cmdShowStdKnobInfo.Text = "Information >>";
				this.HideShowInforArea(true, this.cmdShowProperties);
			}
			else
			{			
				this.groupKnobProperties.Tag = "";
				this.HideShowInforArea(false, this.cmdShowProperties);
			}
		}

		private void cmdShowStdInfo_Click(object sender, System.EventArgs e)
		{
			if (this.cmdShowStdKnobInfo.Text == "Information >>")
			{
				this.groupStdKnobInfo.Visible = true;
				this.groupKnobProperties.Visible = false;
				// Showing information hides the properties panel and clears its Tag, so label
				// updates treat information as the open panel.
				this.groupKnobProperties.Tag = "";
				this.cmdShowProperties.Text = "Properties >>";
				this.cmdShowStdKnobInfo.Text = "Information <<";
				this.HideShowInforArea(true);
			}
			else			
				this.HideShowInforArea(false);
		}

		private void cmdShowConnectionInfo_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Button cmd;
			// The button is taken from the sender, so this handler serves whichever button raised
			// it; the text "Information >>" asks for the info area to be shown.
			cmd = (System.Windows.Forms.Button) sender;
			this.HideShowInforArea(cmd.Text == "Information >>", cmd);
		}


		/// <summary>
		/// Keeps every info button's label in step with whether the shared info area is open.
		/// </summary>
		protected override void UpdateInformationButtonLabels(string label, Button button)
		{
			if (label == "Information <<")
			{				
				if (button != null &&
					button.Text.StartsWith("Properties"))
				
				if (label == "Information <<" && 
					button.Text == "Properties <<"
					&& button == this.cmdShowProperties)
					this.cmdShowStdKnobInfo.Text = "Information >>";
				
				// With Tag "Visible" the properties panel is the open one, so the properties
				// button gets "Properties <<" instead of the information button taking the label.
				if (this.groupKnobProperties.Tag.ToString()  == "Visible")
					this.cmdShowProperties.Text = "Properties <<";
				else
					this.cmdShowStdKnobInfo.Text = label;
			}
			else
			{
				// Closing resets both standard-tab buttons to their closed labels.
				this.cmdShowProperties.Text = "Properties >>";
				this.cmdShowStdKnobInfo.Text = label;				
			}
			// The connection and drag-drop buttons take the passed label in both branches.
			this.cmdShowConnectionInfo.Text = label;
			this.cmdShowDragDropInfo.Text = label;
		}


		#endregion


		private void listViewChannels_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Finds the list item under the mouse; a press away from any item gives null and
			// starts no drag.
			ListViewItem channelItem = getSelectedListViewItem(this.listViewChannels, 
				e);		
			// The item's Name travels as string data; the drop handler reads it back and looks it
			// up as a configuration child name.
			if (channelItem != null)
				this.listViewChannels.DoDragDrop(channelItem.Name, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
			
		}

		private void knobStandard_PropertyChanged(object sender,PropertyChangedEventArgs e)
		{
			// Keeps the radio buttons in step when the knob's Shape or BorderStyle changes
			// elsewhere, and reconnects the knob when its Source or Destination changes.
			switch(e.PropertyName)
			{
				case "Shape":
					switch (knobStandard.Shape)
					{
						case CyveDex.Controls.Shapes.Ellipse:
							this.optShapeEllipse.Checked = true;
							break;
						case CyveDex.Controls.Shapes.Rectangle:
							this.optShapeRectangle.Checked = true;
							break;
						case CyveDex.Controls.Shapes.RoundedRectangle:
							this.optShapeRoundedRectangle.Checked = true;
							break;
						// Other values leave the radio buttons as they are.
						default:
							break;
					}
					break;
					
				case "BorderStyle":
					switch (knobStandard.BorderStyle)
					{
						case CyveDex.Controls.BorderStyles.EditBox:
							this.optBorderStyleEditBox.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.Flat:
							this.optBorderStyleFlat.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.Indented:
							this.optBorderStyleIndented.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.None:
							this.optBorderStyleNone.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.Raised:
							this.optBorderStyleRaised.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.Rounded:
							this.optBorderStyleRounded.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.RoundedWithInset:
							this.optBorderStyleRoundedwithInset.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.Shaded:
							this.optBorderStyleShaded.Checked = true;
							break;
						case CyveDex.Controls.BorderStyles.ShadedWithInset:
							this.optBorderStyleShadedwithInset.Checked = true;
							break;
						default:
							break;
					}
					break;
				// A new Source or Destination means new channel names, so Connect is called to
				// bind to them.
				case "Destination":
					knobStandard.Connect();
					break;
				case "Source":
					knobStandard.Connect();
					break;
			}

		}

		


		private void knobDragDrop_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only drops that isValidChannel accepts are connected; the string data is read
			// without format conversion.
			if (this.isValidChannel(this.configuration, e))
				this.connectDroppedChannel(e.Data.GetData("System.String", false).ToString());
		}

		private void connectDroppedChannel(string channelName)
		{
			CyveDex.Channels.NumericChannel channel;
			// The cast requires the named child to be a NumericChannel; any other type throws
			// InvalidCastException.
			channel = (CyveDex.Channels.NumericChannel) this.configuration.Children.GetObject(channelName);

			// The knob now reads the dropped channel but still writes to the link channel set in
			// the constructor, so the dial keeps following the knob.
			this.DragDropKnob.Source = channelName;
			this.DragDropKnob.Connect();
			this.lblDragDropDesc.Text = channel.Description;
			this.lblDragDropUnits.Text = channel.Units;
			// Knob and dial both take the dropped channel's range, so their scales match.
			this.DragDropKnob.Scale.Minimum = channel.Minimum;
			this.DragDropKnob.Scale.Maximum = channel.Maximum;

			this.lbldialDragDropDesc.Text = channel.Description;
			this.lbldialDragDropUnits.Text = channel.Units;
			this.dialDragDrop.Scale.Minimum = channel.Minimum;
			this.dialDragDrop.Scale.Maximum = channel.Maximum;
		}

		private void knobDragDrop_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Copy is offered only for valid channels; None shows the no-drop cursor and the
			// DragDrop event is not raised.
			if (this.isValidChannel(this.configuration, e))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		private void cmdViewCode_Click(object sender, System.EventArgs e)
		{
			// Modal window owned by this form, showing the input-knob code page from the startup
			// folder.
			InfoForm info = new InfoForm();
			info.Title = "View Code";
			info.LoadHTMLDoc(Application.StartupPath + "\\InputKnobCode.htm");
			info.ShowDialog(this);
		}


	}	
}
