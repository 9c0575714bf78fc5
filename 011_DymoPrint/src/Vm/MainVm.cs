/*
 * View model for the label print window. Init loads a .dymo label template, fills its text objects
 * from a DymoPatientInfo, has the DYMO SDK render a preview, and lists the printers the SDK
 * reports. The bound properties collect print options, and PrintLabelAction sends the loaded label
 * to the selected printer with those options. Init must run first, because it sets the owner, the
 * default options and the label that printing uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using DymoPrint.Model;
using DymoPrint.Utils;
using System.Xml.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DymoPrint.Vm
{
    public class MainVm : VMBase
    {
        /// <summary>
        /// Set by Init; while it is null, changing the printer skips the command refresh.
        /// </summary>
        private MainWindow _owner;

        /// <summary>
        /// object of label
        /// </summary>
        private readonly DymoSDK.Implementations.DymoLabel _dymoSdkLabel;

        /// <summary>
        /// image preview of label
        /// </summary>
        private BitmapImage _imageSourcePreview;
        /// <summary>
        /// image preview of label
        /// </summary>
        public BitmapImage ImageSourcePreview
        {
            get => _imageSourcePreview;
            set
            {
                _imageSourcePreview = value;
                NotifyPropertyChanged(nameof(ImageSourcePreview));
            }
        }

        /// <summary>
        /// List of available prinnters
        /// </summary>
        public ObservableCollection<DymoSDK.Interfaces.IPrinter> Printers { get; } = new ObservableCollection<DymoSDK.Interfaces.IPrinter>();

        private DymoSDK.Interfaces.IPrinter _selectedPrinter;
        /// <summary>
        /// Selected printer 
        /// </summary>
        public DymoSDK.Interfaces.IPrinter SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                _selectedPrinter = value;
                NotifyPropertyChanged(nameof(SelectedPrinter));
                // Twin Turbo mode comes from a case-sensitive substring check on the printer name;
                // a null printer gives false because a null result is not == true.
                IsTwinTurbo = (_selectedPrinter?.Name.Contains("Twin Turbo")) == true;
                // The owner refreshes its commands on every assignment, even when the same printer
                // is set again.
                this._owner?.CommandsRefresh();
            }
        }

        private bool _isTwinTurbo;
        public bool IsTwinTurbo {
            get => _isTwinTurbo;
            private set
            {
                // Notifies only on a real change, unlike the other setters here, which raise
                // PropertyChanged on every assignment.
                if (this._isTwinTurbo == value)
                {
                    return;
                }
                this._isTwinTurbo = value;
                NotifyPropertyChanged(nameof(IsTwinTurbo));
            }
        }

        public ObservableCollection<string> TwinTurboRolls { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Selected roll 
        /// </summary>
        private string _selectedRoll;
        /// <summary>
        /// Selected roll 
        /// </summary>
        public string SelectedRoll
        {
            get => _selectedRoll;
            set
            {
                _selectedRoll = value;
                NotifyPropertyChanged(nameof(SelectedRoll));
            }
        }

        private int _copies;
        public int Copies
        {
            get => _copies;
            set
            {
                _copies = value;
                NotifyPropertyChanged(nameof(Copies));
                // Copies = 1 turns EnableCollate off, so PrintLabelAction then sends collate =
                // false whatever Collate holds; Copies = 3 turns it on.
                EnableCollate = _copies > 1;
            }
        }

        private bool _collate;
        public bool Collate
        {
            get => _collate;
            set
            {
                _collate = value;
                NotifyPropertyChanged(nameof(Collate));
            }
        }

        private bool _mirror;
        public bool Mirror
        {
            get => _mirror;
            set
            {
                _mirror = value;
                NotifyPropertyChanged(nameof(Mirror));
            }
        }

        private bool _chainMarks;
        public bool ChainMarks
        {
            get => _chainMarks;
            set
            {
                _chainMarks = value;
                NotifyPropertyChanged(nameof(ChainMarks));
            }
        }

        private bool _enableCollate;
        public bool EnableCollate
        {
            get => _enableCollate;
            private set
            {
                _enableCollate = value;
                NotifyPropertyChanged(nameof(EnableCollate));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainVm()
        {
            // All loading, previewing and printing below go through this label object from the
            // SDK's static Instance property.
            this._dymoSdkLabel = DymoSDK.Implementations.DymoLabel.Instance as DymoSDK.Implementations.DymoLabel;
        }

        /// <summary>
        /// Computed from Printers, so it raises no change event of its own; Init notifies it
        /// explicitly after filling the collection.
        /// </summary>
        public int PrintersFound => Printers.Count;

        public bool Init(MainWindow owner, DymoPatientInfo patient)
        {
            this._owner = owner;
            // Defaults go through the properties so bindings see them; Copies = 1 also leaves
            // collating disabled.
            this.Copies = 1;
            this.Collate = true;
            this.Mirror = false;
            this.ChainMarks = false;

            try
            {
                DymoSDK.App.Init();

                // init Label
                string xmlLabel;
                {
                    var exeDir = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                    var labelDir = Path.Combine(exeDir, "Labels");
                    var fileName = string.Empty;
                    if (Directory.Exists(labelDir))
                    {
                        var directoryInfo = new DirectoryInfo(labelDir);
                        // Takes the most recently written *.dymo file in a Labels folder beside
                        // the executable; with no folder fileName stays empty, and with no file it
                        // becomes null.
                        fileName = directoryInfo.EnumerateFiles("*.dymo").OrderByDescending(f => f.LastWriteTime).FirstOrDefault()?.FullName;
                    }

                    // Both an empty and a null name fall back to the embedded template resource.
                    var xml = string.IsNullOrEmpty(fileName) ?
                        Utils.XmlHelper.GetXmlFromResource("uoFolderLabelDYMO30323.dymo") :
                        XDocument.Parse(File.ReadAllText(fileName));
                    SetPatientInfo(xml, patient);
                    // The filled document is turned back into text, with its XML declaration,
                    // because the SDK loads the label from a string.
                    xmlLabel = Utils.XmlHelper.ToStringWithDeclaration(xml);
                }

                this._dymoSdkLabel.LoadLabelFromXML(xmlLabel);
                // The preview is requested before Preview is read, and those bytes are decoded
                // into the bound bitmap.
                this._dymoSdkLabel.GetPreviewLabel();

                // set preview
                this.ImageSourcePreview = LoadImage(_dymoSdkLabel.Preview);


                // get printers
                foreach (var printer in DymoSDK.Implementations.DymoPrinter.Instance.GetPrinters())
                {
                    this.Printers.Add(printer);
                }
                NotifyPropertyChanged(nameof(PrintersFound));
                // Auto-selects only when exactly one printer is found; the setter then also
                // updates IsTwinTurbo.
                if (this.Printers.Count() == 1)
                {
                    SelectedPrinter = this.Printers.First();
                }

                this.TwinTurboRolls.Add("Auto");
                this.TwinTurboRolls.Add("Left");
                this.TwinTurboRolls.Add("Right");
                this.SelectedRoll = this.TwinTurboRolls.First();

                // Success means a preview was produced; the printer list may still be empty.
                return _dymoSdkLabel.Preview != null;

            }
            catch (Exception ex)
            {
                // A failure while loading, filling or previewing the label, or while listing
                // printers, is shown to the user and reported as false.
                MessageBox.Show(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Print label on selected printer
        /// </summary>
        public void PrintLabelAction()
        {
            // Needs a selected printer and a label already loaded by Init.
            var printName = SelectedPrinter.Name;
            try
            {
                // True when the label holds any barcode or image object; the value is passed as
                // the SDK's last print argument.
                var isaddress = _dymoSdkLabel.GetLabelObjects().Any(obj => { return (DymoSDK.Interfaces.TypeObject.barcode == obj.Type || DymoSDK.Interfaces.TypeObject.image == obj.Type); });
                // Roll code for the SDK: Auto 0, Left 1, any other value 2, and always 0 for
                // non-Twin Turbo printers; e.g. a Twin Turbo printer with Right gives 2.
                var rollCode = this.IsTwinTurbo ? (this.SelectedRoll == "Auto" ? 0 : this.SelectedRoll == "Left" ? 1 : 2) : 0;
                var printRes = DymoSDK.Implementations.DymoPrinter.Instance.PrintLabel((DymoSDK.Interfaces.IDymoLabel)_dymoSdkLabel, 
                    printName,
                    this.Copies,
                    this.EnableCollate && this.Collate,
                    Mirror,
                    rollCode,
                    ChainMarks,
                    isaddress);
                // A false return from the SDK gets a generic message, while thrown exceptions show
                // their own message.
                if (!printRes)
                {
                    MessageBox.Show("Print failed.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }


        private BitmapImage LoadImage(byte[] array)
        {
            using (var mem = new MemoryStream(array))
            {

                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, which lets the MemoryStream be
                // disposed when this method returns.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = mem;
                image.EndInit();
                return image;
            }
        }


        // fill Xml with patient info

        /// <summary>
        /// Заполнение данных пациента по умолчанию в xml
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="patient"></param>
        private static void SetPatientInfo(XDocument xml, DymoPatientInfo patient)
        {
            // lisnt of XText with atributes (Name == patient._)
            var textElement = xml.Root
                .ElementByLocalName("DYMOLabel")
                .ElementByLocalName("DynamicLayoutManager")
                .ElementByLocalName("LabelObjects")
                .ElementsByLocalName("TextObject")
                .ToList(); // list of TextObject XElements

            // The TextObject list above comes from a fixed path under the root element and throws
            // if any step is missing. Each public property is then visited, and only those with a
            // TextName attribute write into the label.
            PropertyInfo[] props = typeof(DymoPatientInfo).GetProperties();
            foreach (var prop in props)
            {
                string textName;
                var attribute = prop.GetCustomAttributes(true).OfType<TextNameAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    {
                        textName = attribute.Key;

                        // Matches a TextObject by its Name child, ignoring case; a TextObject with
                        // no Name throws, a null key matches nothing, and a key with no match
                        // leaves the label's text as it was.
                        var textNode = textElement.FirstOrDefault(t => t.ElementByLocalName("Name").Value.Equals(textName, StringComparison.InvariantCultureIgnoreCase));
                        if (textNode != null)
                        {
                            // Only the first TextSpan of the first line is replaced, so any
                            // further spans or lines keep their template text.
                            var text = textNode
                                .ElementByLocalName("FormattedText")
                                .ElementByLocalName("LineTextSpan")
                                .ElementByLocalName("TextSpan")
                                .ElementByLocalName("Text");

                            var value = prop.GetValue(patient);
                            // A null property becomes an empty string, so an unset field clears
                            // the template's text.
                            text.Value = value as string ?? string.Empty;
                        }
                    }
                }
            }
        }
    }
}
