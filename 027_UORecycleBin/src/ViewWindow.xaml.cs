using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using CustomElements.Commands;
using CustomTxTextControl.CommandSets;
using CustomTxTextControl.CommandSets.AbstractLayer;
using UO_Recycle_Bin.DbContext;
using UO_Recycle_Bin.Models;

namespace UO_Recycle_Bin
{
	public class ViewWindow : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector
	{
		private bool _contentLoaded;

		public static readonly DependencyProperty CurrentViewerTemplateProperty = DependencyProperty.Register("CurrentViewerTemplate", typeof(DataTemplate), typeof(ViewWindow), null);

		public static readonly DependencyProperty CommandSetProperty = DependencyProperty.Register("CommandSet", typeof(TxTextCommandSet), typeof(ViewWindow), null);

		public static List<ViewWindow> ViewWindows { get; set; } = new List<UO_Recycle_Bin.ViewWindow>();

		public string FullFileName { get; }

		public ModelCommand PrintDocumentCommand { get; }

		public DeletedFileWrapperPresenter DeletedFileWrapperPresenter { get; }

		public DataTemplate CurrentViewerTemplate
		{
			get
			{
				return (DataTemplate)GetValue(CurrentViewerTemplateProperty);
			}
			set
			{
				SetValue(CurrentViewerTemplateProperty, value);
			}
		}

		public TxTextCommandSet CommandSet
		{
			get
			{
				return (TxTextCommandSet)GetValue(CommandSetProperty);
			}
			set
			{
				SetValue(CommandSetProperty, value);
			}
		}

		public ViewWindow(DeletedFileWrapperPresenter deletedFileWrapperPresenter, string fullFileName)
		{
			PrintDocumentCommand = new ModelCommand();
			this.InitializeComponent();
			FullFileName = fullFileName;
			ViewWindows.Add(this);
			DeletedFileWrapperPresenter = deletedFileWrapperPresenter;
			switch (DeletedFileWrapperPresenter.DocumentType)
			{
			case DocumentType.document:
				base.Title = base.Title + " - " + DeletedFileWrapperPresenter.ClientName + " - " + DeletedFileWrapperPresenter.Case + " - " + Enumerable.Last(Enumerable.Take(DeletedFileWrapperPresenter.RelativePathParts, 2)) + " - " + DeletedFileWrapperPresenter.FileName;
				CurrentViewerTemplate = base.Resources["documentDataTemplate"] as global::System.Windows.DataTemplate;
				break;
			case DocumentType.template:
			{
				decimal presetListId = global::System.Convert.ToDecimal(DeletedFileWrapperPresenter.ContainerId);
				string presetListName;
				using (UniversalCPRContext universalCPRContext = new UniversalCPRContext())
				{
					presetListName = universalCPRContext.PresetLists.FirstOrDefault((Veldenia.Models.PresetList item) => item.PresetListID == presetListId)?.PresetListName;
				}
				base.Title = base.Title + (string.IsNullOrEmpty(presetListName) ? string.Empty : (" - " + presetListName)) + " - " + DeletedFileWrapperPresenter.FileName;
				CurrentViewerTemplate = base.Resources["documentDataTemplate"] as global::System.Windows.DataTemplate;
				break;
			}
			case DocumentType.externalFile:
				base.Title = base.Title.Replace("Text", "Image") + " - " + DeletedFileWrapperPresenter.ClientName + " - " + DeletedFileWrapperPresenter.Case + " - " + Enumerable.Last(Enumerable.Take(DeletedFileWrapperPresenter.RelativePathParts, 2)) + " - " + DeletedFileWrapperPresenter.FileName + "." + DeletedFileWrapperPresenter.Type;
				switch (DeletedFileWrapperPresenter.Type.ToLower())
				{
				case "png":
				case "jpg":
				case "bmp":
				case "gif":
				case "ico":
				case "jpeg":
				case "tiff":
					CurrentViewerTemplate = base.Resources["imageDataTemplate"] as global::System.Windows.DataTemplate;
					break;
				case "pdf":
				case "txt":
				case "doc":
				case "rtf":
				case "xml":
				case "htm":
				case "docx":
				case "xlsx":
				case "html":
				case "tx":
					CurrentViewerTemplate = base.Resources["documentDataTemplate"] as global::System.Windows.DataTemplate;
					break;
				default:
					CurrentViewerTemplate = base.Resources["notSupportedFormatDataTemplate"] as global::System.Windows.DataTemplate;
					break;
				}
				break;
			}
			ViewTxTextCommandSet viewTxTextCommandSet = new ViewTxTextCommandSet();
			ModelCommand openFileCommand = viewTxTextCommandSet[CustomTxTextControl.TxTextControlActions.openFile];
			openFileCommand.IsEnabled = false;
			CommandSet = viewTxTextCommandSet;
			base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)delegate
			{
				CommandSet[CustomTxTextControl.TxTextControlActions.openFile].Execute(fullFileName);
			});
		}

		private void ViewWindowOnClosing(object sender, CancelEventArgs e)
		{
		}

		private void ViewWindowOnClosed(object sender, EventArgs e)
		{
			if (ViewWindows.Contains(this))
			{
				ViewWindows.Remove(this);
			}
			DropFile();
		}

		private void DropFile()
		{
			if (File.Exists(FullFileName))
			{
				try
				{
					Directory.Delete(Directory.GetParent(Path.GetDirectoryName(FullFileName)).FullName, true);
				}
				catch (Exception)
				{
				}
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!this._contentLoaded)
			{
				this._contentLoaded = true;
				global::System.Uri resourceLocator = new global::System.Uri("/UO Recycle Bin;component/viewwindow.xaml", UriKind.Relative);
				global::System.Windows.Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				((ViewWindow)target).Closing += new global::System.ComponentModel.CancelEventHandler(ViewWindowOnClosing);
				((Window)target).Closed += new global::System.EventHandler(ViewWindowOnClosed);
			}
			else
			{
				_contentLoaded = true;
			}
		}
	}
}
