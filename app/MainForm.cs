using System;
using System.IO;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Lampy;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics.App
{
    /// <summary>
    /// The main window: one view (a 2D nail board or a 3D workspace) that opens, shows and saves scene files.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>Name of the scene's data in a scene file.</summary>
        public const string DataPrefix = "MainStruct";

        /// <summary>File dialog filter of scene files.</summary>
        private const string SceneFilter = "Scene files (*.scene)|*.scene|All files (*.*)|*.*";

        /// <summary>Holds the view.</summary>
        private readonly Panel _viewHost = new Panel { Dock = DockStyle.Fill };

        /// <summary>The view's helper: a <see cref="GraphicsControl2DNailboard"/> or a <see cref="GraphicsControl3DWorkspace"/>.</summary>
        private IDisposable _helper;

        /// <summary>The mouse operator of the view.</summary>
        private SelectOperator _operator;

        /// <summary>Creates the window with a nail-board or workspace view showing the scene file (none when null).</summary>
        public MainForm(bool nailboard, string path)
        {
            Text = "QUADATO Harness Graphics";
            ClientSize = new System.Drawing.Size(800, 600);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, (s, e) => AskOpen());
            file.DropDownItems.Add("&Save...", null, (s, e) => AskSave(SceneFilter, SaveScene));
            file.DropDownItems.Add("Save &picture...", null, (s, e) => AskSave("PNG images (*.png)|*.png", SavePicture));
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.Add("&2D nail board", null, (s, e) => ShowScene(true, ScenePath));
            view.DropDownItems.Add("&3D workspace", null, (s, e) => ShowScene(false, ScenePath));
            menu.Items.Add(file);
            menu.Items.Add(view);
            Controls.Add(_viewHost);
            Controls.Add(menu);
            MainMenuStrip = menu;
            ShowScene(nailboard, path);
        }

        /// <summary>The view.</summary>
        public IGraphicsControl View { get; private set; }

        /// <summary>Whether the view is a 2D nail board (else a 3D workspace).</summary>
        public bool IsNailboard { get; private set; }

        /// <summary>The scene file shown, or null.</summary>
        public string ScenePath { get; private set; }

        /// <summary>
        /// Replaces the view by a new nail-board or workspace view and loads the scene file into it (none when null).
        /// </summary>
        public void ShowScene(bool nailboard, string path)
        {
            CloseView();
            IsNailboard = nailboard;
            Panel placeholder = new Panel { Name = "view", Dock = DockStyle.Fill };
            _viewHost.Controls.Add(placeholder);
            View = Singleton<GraphicCtrlLoader>.Instance.GetNewControl(placeholder,
                nailboard ? GRAPHIC_CONTROL_TYPE.Type_2D_Nail : GRAPHIC_CONTROL_TYPE.Type_3D_Workspace,
                DriverType.Default, AntialiasingType.None);
            // Without a full licence the view shows the watermark (trial or education version).
            View.DisplayWatermark = Lamparna.Instance.IsTrial() || Lamparna.Instance.IsEDU();
            // The view's context for the styles, geometries and loaders of its scene; what the control put in its own moves over.
            GraphicsControlBase control = (GraphicsControlBase)View;
            LoadingContext context = new LoadingContext(nailboard ? "Nailboard" : "Workspace");
            control.LoadingContext?.MoveTo(context);
            control.LoadingContext = context;
            if (nailboard)
            {
                GraphicsControl2DNailboard helper = new GraphicsControl2DNailboard(View);
                View.SetBackGroundColor(StudioSettings.Instance.BackgroundNBColor1, StudioSettings.Instance.BackgroundNBColor1);
                helper.SetUpSupportsObjects();
                _helper = helper;
            }
            else
            {
                GraphicsControl3DWorkspace helper = new GraphicsControl3DWorkspace(View);
                helper.SetUpCenterPlanes();
                helper.OnSettingsChanged();
                _helper = helper;
            }
            _operator = new SelectOperator(View);
            ScenePath = null;
            if (path != null)
            {
                OpenScene(path);
            }
            Text = "QUADATO Harness Graphics - " + (nailboard ? "2D nail board" : "3D workspace") + (ScenePath != null ? " - " + ScenePath : "");
        }

        /// <summary>Loads the scene file into the view, fits and renders it.</summary>
        public void OpenScene(string path)
        {
            if (!File.Exists(path))
            {
                MessageBox.Show(this, "No such file: " + path, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The file stays open until the view's next update, which builds the loaded geometries.
            SceneLoaderFlex loader = new SceneLoaderFlex(path, DataPrefix, true);
            loader.LoadData(SerializerLifetime.NextUpdate, true, View.LoadingContext);
            loader.AddToScene(View.Scene, View);
            loader.LoadCustomSettings(View, View.LoadingContext);
            ScenePath = path;
            View.Fit();
            View.Render();
        }

        /// <summary>Writes the view's scene and settings to the scene file.</summary>
        public void SaveScene(string path)
        {
            // Drops the loaders still holding files open (the scene's own file among them).
            View.LoadingContext.TestRegisteredSerializers(true);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            IFlexWriter writer = FileManager.OpenUpdate(path, FlexStreamFileType.Instances);
            try
            {
                using (ISceneNodeSerializer serializer = SceneNodeSerializerFactory.GetIFlexSerializer(writer, DataPrefix))
                {
                    serializer.Serialize(((BaseRenderable_New)View.Scene).Node, true, true, false);
                    serializer.SerializeCustomData(View.SaveSettings(), "Custom");
                }
            }
            finally
            {
                FileManager.FinalizeWriterStream(writer, true);
            }
            ScenePath = path;
        }

        /// <summary>Saves a PNG picture of the view.</summary>
        public void SavePicture(string path)
        {
            View.SaveScene(new SaveSceneParams(path));
        }

        /// <summary>Asks for a scene file and shows it in a new view of the same kind.</summary>
        private void AskOpen()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = SceneFilter })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ShowScene(IsNailboard, dialog.FileName);
                }
            }
        }

        /// <summary>Asks for a file name and saves to it.</summary>
        private void AskSave(string filter, Action<string> save)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = filter })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    save(dialog.FileName);
                }
            }
        }

        /// <summary>Disposes the operator, the helper and the view (with its context and loaders).</summary>
        private void CloseView()
        {
            _operator?.Dispose();
            _operator = null;
            _helper?.Dispose();
            _helper = null;
            if (View != null)
            {
                _viewHost.Controls.Remove((Control)View);
                View.Dispose();
                View = null;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseView();
            }
            base.Dispose(disposing);
        }
    }
}
