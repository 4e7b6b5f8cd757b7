using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TeklaApiDLL.Tests
{
    public class MaterialPreferencesTests
    {
        /// <summary>An edit made in the preferences dialog is saved on OK and dropped on Cancel.</summary>
        [Fact]
        public void EditIsKeptOnOkAndDroppedOnCancel()
        {
            Fixture.NewScratchFolder();
            string file = Constants.GetMaterialRecognitionFilePath();
            var data = new MaterialRecognitionData(file);
            data.AddData(new MaterialRecognition("S235JR", null, MaterialRecognitionType.Auto));
            data.SaveData();

            void Edit(DialogResult result)
            {
                // The answer is set up before ShowDialog, which blocks until the form closes.
                Fixture.Answer<MaterialRecognitionForm>(form =>
                {
                    Fixture.Find<ListView>(form, "lvMatRecognitions").Items[0].Selected = true;
                    Fixture.Find<RadioButton>(form, "rbUser").PerformClick();
                    var materials = Fixture.Find<ComboBox>(form, "cbMaterials");
                    // Cancel picks a different material, so the check after it would notice if
                    // Cancel saved.
                    materials.SelectedIndex = materials.Items.IndexOf(result == DialogResult.OK ? "S355" : "S275");
                    form.DialogResult = result;
                });
                using (var form = new MaterialRecognitionForm(file))
                    form.ShowDialog();
            }

            Edit(DialogResult.OK);
            // Single shows the edit replaced the one entry instead of adding one.
            var saved = new MaterialRecognitionData(file).List.Single();
            Assert.Equal(MaterialRecognitionType.User, saved.RecognitionType);
            Assert.Equal("S355", saved.AxisMaterial.Name);

            Edit(DialogResult.Cancel);
            Assert.Equal("S355", new MaterialRecognitionData(file).List.Single().AxisMaterial.Name);
        }
    }
}
