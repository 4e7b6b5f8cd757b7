using System.IO;
using Xunit;

namespace TeklaApiDLL.Tests
{
    public class MaterialRecognitionTests
    {
        /// <summary>The recognitions are saved to their file and a new object loads them back;
        /// a copy put aside with SaveToTemp comes back with LoadFromTemp.</summary>
        [Fact]
        public void RecognitionsAreSavedLoadedAndRestoredFromTemp()
        {
            string file = Path.Combine(Fixture.NewScratchFolder(), "MaterialRecognition.json");
            var data = new MaterialRecognitionData(file);
            new AxisMaterials().GetMaterial("S355", out AxisMaterial s355);
            data.AddData(new MaterialRecognition("S355J2", s355, MaterialRecognitionType.User));
            data.AddData(new MaterialRecognition("C30/37", null, MaterialRecognitionType.Auto));
            data.SaveData();

            var loaded = new MaterialRecognitionData(file);
            Assert.Equal(2, loaded.List.Count);
            Assert.Equal("S355", loaded.List.Find(x => x.TeklaName == "S355J2").AxisMaterial.Name);
            // The first entry is the User one, so loading keeps the saved order.
            Assert.Equal(MaterialRecognitionType.User, loaded.List[0].RecognitionType);

            loaded.SaveToTemp();
            // GL24h is added after the temp copy, so LoadFromTemp must drop it and bring back both
            // saved entries in their order.
            loaded.Clear();
            loaded.AddData(new MaterialRecognition("GL24h", null, MaterialRecognitionType.Auto));
            loaded.LoadFromTemp();
            Assert.Equal(new[] { "S355J2", "C30/37" }, loaded.List.ConvertAll(x => x.TeklaName));
        }
    }
}
