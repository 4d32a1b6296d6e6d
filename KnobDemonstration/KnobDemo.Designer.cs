using System;
using System.Drawing;
using System.Windows.Forms;
using CyveDex.Controls;

namespace KnobDemonstration
{
	public partial class KnobDemo
	{
		private static T Add<T>(T control, System.Windows.Forms.Control parent, int x, int y, int width, int height, string text) where T : System.Windows.Forms.Control
		{
			control.SetBounds(x, y, width, height);
			control.Text = text;
			parent.Controls.Add(control);
			return control;
		}

		private void InitializeComponent()
		{
			this.tabknobStandard = Add(new TabPage(), this.tabControl, 0, 0, 0, 0, "Standard Knob");
			this.tabConnection = Add(new TabPage(), this.tabControl, 0, 0, 0, 0, "Connection");
			this.tabDragDrop = Add(new TabPage(), this.tabControl, 0, 0, 0, 0, "Drag and Drop");
			this.tabPanel = Add(new TabPage(), this.tabControl, 0, 0, 0, 0, "Panel");

			this.knobStandard = Add(new Knob(), this.tabknobStandard, 8, 8, 170, 170, "");
			this.displayProperties = Add(new Display(), this.tabknobStandard, 8, 184, 170, 24, "");
			this.chkenableThresholds = Add(new CheckBox(), this.tabknobStandard, 8, 216, 170, 20, "Thresholds");
			this.cmdShowProperties = Add(new Button(), this.tabknobStandard, 8, 316, 110, 23, "Properties >>");
			this.cmdShowStdKnobInfo = Add(new Button(), this.tabknobStandard, 8, 346, 110, 23, "Information >>");
			this.groupBox3 = Add(new GroupBox(), this.tabknobStandard, 186, 4, 165, 88, "Shape");
			this.optShapeEllipse = Add(new RadioButton(), this.groupBox3, 8, 18, 150, 20, "Ellipse");
			this.optShapeRectangle = Add(new RadioButton(), this.groupBox3, 8, 40, 150, 20, "Rectangle");
			this.optShapeRoundedRectangle = Add(new RadioButton(), this.groupBox3, 8, 62, 150, 20, "Rounded Rectangle");
			this.groupBox2 = Add(new GroupBox(), this.tabknobStandard, 186, 96, 165, 222, "Border Style");
			this.optBorderStyleNone = Add(new RadioButton(), this.groupBox2, 8, 18, 150, 20, "None");
			this.optBorderStyleFlat = Add(new RadioButton(), this.groupBox2, 8, 40, 150, 20, "Flat");
			this.optBorderStyleRaised = Add(new RadioButton(), this.groupBox2, 8, 62, 150, 20, "Raised");
			this.optBorderStyleIndented = Add(new RadioButton(), this.groupBox2, 8, 84, 150, 20, "Indented");
			this.optBorderStyleEditBox = Add(new RadioButton(), this.groupBox2, 8, 106, 150, 20, "Edit Box");
			this.optBorderStyleShaded = Add(new RadioButton(), this.groupBox2, 8, 128, 150, 20, "Shaded");
			this.optBorderStyleShadedwithInset = Add(new RadioButton(), this.groupBox2, 8, 150, 150, 20, "Shaded with Inset");
			this.optBorderStyleRounded = Add(new RadioButton(), this.groupBox2, 8, 172, 150, 20, "Rounded");
			this.optBorderStyleRoundedwithInset = Add(new RadioButton(), this.groupBox2, 8, 194, 150, 20, "Rounded with Inset");
			this.groupStdKnobInfo = Add(new GroupBox(), this.tabknobStandard, 368, 8, 100, 100, "Information");
			this.browseStdKnobInfo = Add(new AxSHDocVw.AxWebBrowser(), this.groupStdKnobInfo, 8, 18, 80, 80, "");
			this.groupKnobProperties = Add(new GroupBox(), this.tabknobStandard, 368, 8, 100, 100, "Properties");
			this.propertiesGridKnob = Add(new PropertyGrid(), this.groupKnobProperties, 8, 18, 80, 80, "");

			this.InputKnob = Add(new Knob(), this.tabConnection, 8, 8, 170, 170, "");
			this.OutputKnob = Add(new Knob(), this.tabConnection, 186, 8, 165, 165, "");
			this.displayInput = Add(new Display(), this.tabConnection, 8, 184, 170, 24, "");
			this.cmdViewCode = Add(new Button(), this.tabConnection, 8, 346, 110, 23, "View Code");
			this.cmdShowConnectionInfo = Add(new Button(), this.tabConnection, 241, 346, 110, 23, "Information >>");
			this.groupConnectionInfo = Add(new GroupBox(), this.tabConnection, 368, 8, 100, 100, "Information");
			this.browseConnectionInfo = Add(new AxSHDocVw.AxWebBrowser(), this.groupConnectionInfo, 8, 18, 80, 80, "");

			this.listViewChannels = Add(new ListView(), this.tabDragDrop, 8, 8, 343, 130, "");
			this.columnHeader1 = this.listViewChannels.Columns.Add("Channel", 100);
			this.Min = this.listViewChannels.Columns.Add("Min", 40);
			this.Max = this.listViewChannels.Columns.Add("Max", 40);
			this.columnHeader2 = this.listViewChannels.Columns.Add("Units", 50);
			this.columnHeader3 = this.listViewChannels.Columns.Add("Description", 110);
			this.DragDropKnob = Add(new Knob(), this.tabDragDrop, 8, 146, 165, 165, "");
			this.lblDragDropDesc = Add(new Label(), this.tabDragDrop, 8, 312, 165, 16, "");
			this.lblDragDropUnits = Add(new Label(), this.tabDragDrop, 8, 328, 165, 16, "");
			this.dialDragDrop = Add(new Dial(), this.tabDragDrop, 186, 146, 165, 165, "");
			this.lbldialDragDropDesc = Add(new Label(), this.tabDragDrop, 186, 312, 165, 16, "");
			this.lbldialDragDropUnits = Add(new Label(), this.tabDragDrop, 186, 328, 165, 16, "");
			this.cmdShowDragDropInfo = Add(new Button(), this.tabDragDrop, 241, 346, 110, 23, "Information >>");
			this.groupDragDropInfo = Add(new GroupBox(), this.tabDragDrop, 368, 8, 100, 100, "Information");
			this.browseDragDropInfo = Add(new AxSHDocVw.AxWebBrowser(), this.groupDragDropInfo, 8, 18, 80, 80, "");

			this.KnobEngineSpeed = Add(new Knob(), this.tabPanel, 8, 8, 170, 170, "");
			this.KnobOilPressure = Add(new Knob(), this.tabPanel, 186, 8, 170, 170, "");
			this.KnobRoomTemp = Add(new Knob(), this.tabPanel, 364, 8, 170, 170, "");
			this.KnobCurrent = Add(new Knob(), this.tabPanel, 542, 8, 170, 170, "");
			this.KnobVolts = Add(new Knob(), this.tabPanel, 8, 186, 170, 170, "");
			this.KnobSetFlow = Add(new Knob(), this.tabPanel, 186, 186, 170, 170, "");
			this.KnobFuelFlow = Add(new Knob(), this.tabPanel, 364, 186, 170, 170, "");

			this.optShapeEllipse.Checked = true;
			this.optBorderStyleShaded.Checked = true;
			this.groupKnobProperties.Visible = false;
			this.groupKnobProperties.Tag = "";
			this.listViewChannels.View = View.Details;
			this.listViewChannels.FullRowSelect = true;
			this.DragDropKnob.AllowDrop = true;

			foreach(CyveDex.Controls.Control c in new CyveDex.Controls.Control[] { knobStandard, displayProperties, DragDropKnob,
				KnobEngineSpeed, KnobOilPressure, KnobRoomTemp, KnobCurrent, KnobVolts, KnobSetFlow, KnobFuelFlow })
			{
				c.ObjectSearch += new CyveDex.ObjectSearchEventHandler(this.configuration.Children.GetObject);
			}
			foreach(System.Windows.Forms.Control option in this.groupBox3.Controls)
			{
				((RadioButton)option).CheckedChanged += new EventHandler(this.setShape);
			}
			foreach(System.Windows.Forms.Control option in this.groupBox2.Controls)
			{
				((RadioButton)option).CheckedChanged += new EventHandler(this.setBorderStyle);
			}
			this.tabControl.SelectedIndexChanged += new EventHandler(this.Selecttab);
			this.chkenableThresholds.CheckedChanged += new EventHandler(this.chkenableThresholds_CheckedChanged);
			this.cmdShowProperties.Click += new EventHandler(this.cmdShowProperties_Click);
			this.cmdShowStdKnobInfo.Click += new EventHandler(this.cmdShowStdInfo_Click);
			this.cmdShowConnectionInfo.Click += new EventHandler(this.cmdShowConnectionInfo_Click);
			this.cmdShowDragDropInfo.Click += new EventHandler(this.cmdShowConnectionInfo_Click);
			this.cmdViewCode.Click += new EventHandler(this.cmdViewCode_Click);
			this.cmdClose.Click += new EventHandler(this.cmdClose_Click);
			this.knobStandard.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.knobStandard_PropertyChanged);
			this.listViewChannels.MouseDown += new MouseEventHandler(this.listViewChannels_MouseDown);
			this.DragDropKnob.DragOver += new DragEventHandler(this.knobDragDrop_DragOver);
			this.DragDropKnob.DragDrop += new DragEventHandler(this.knobDragDrop_DragDrop);

			this.Text = "Knob Demonstration";
			this.MinimumSize = new Size(392, 480);
		}
	}
}
