// Stand-in for the host application's image library: images by name from the files of a folder.
namespace Melmedex.UI.Toolkit
{
    using System.Collections.Generic;
    using System.IO;

    public class ImageLibrary
    {
        private readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

        /// <summary>The image of that name; null when the library has none.</summary>
        public Image this[string name]
        {
            get { return name != null && this.images.TryGetValue(name, out Image image) ? image : null; }
        }

        public void AddImagesFromDirectory(string directory)
        {
            foreach (string file in Directory.GetFiles(directory, "*.png"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                this.images[name] = new Image(name);
            }
        }
    }
}
