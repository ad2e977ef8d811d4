/*
 * Loads texture atlases from XML files and caches them by filename. Assigning AtlasDatabase's list
 * of configured files runs UpdateFromFiles, which calls GetAtlas for each entry. On a cache miss,
 * GetAtlas creates an AtlasEntity and has it read the file. The cache dictionary is excluded from
 * XML, so it is rebuilt from the file list.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Syriren.Renderer.TexureAtlas;
using System.IO;
using System.Xml.Serialization;
using Syriren.OSSpecific;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;

namespace Syriren.Simulation.Databases
{
    public class AtlasEntity
    {
        [Browsable(false)]
        [XmlIgnore]
        public TextureAtlas AtlasData
        {
            get;
            private set;
        }

        /// <summary>
        /// If the file is missing, AtlasData stays null. After a load, the atlas's ImagePath is
        /// replaced by the result of combining the atlas file path with it.
        /// </summary>
        public void LoadData(string fullpath)
        {
            if (FileWrapper.Exists(fullpath) == true)
            {
                using (Stream s = FileWrapper.OpenReadStream(fullpath))
                {
                    AtlasData = TextureAtlas.Load(s);
                    AtlasData.ImagePath = FileWrapper.Combine(fullpath, AtlasData.ImagePath);
                }
            }
        }
    }

    public class AtlasFilenameContainer
    {
        [Editor(typeof(FileSelectTypeEditor), typeof(UITypeEditor))]
        [FileExtension("XML Files (*.xml)|*.xml")]

        public string Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Shows just the file's base name, so atlases/ui.xml gives ui. With no filename it falls
        /// back to the type name.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Filename) == true)
                return base.ToString();
            return Path.GetFileNameWithoutExtension(Filename);
        }
    }

    public class AtlasDatabase
    {
        [XmlIgnore]
        [Browsable(false)]
        public Dictionary<string, AtlasEntity> Atlases
        {
            get;
            set;
        }

        List<AtlasFilenameContainer> _atlasFiles;

        public List<AtlasFilenameContainer> AtlasFiles
        {
            get
            {
                return _atlasFiles;
            }
            set
            {
                _atlasFiles = value;
                // Every assignment, including the one in the constructor, immediately loads each
                // listed file into Atlases.
                UpdateFromFiles();
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        List<string> SpriteNames;

        public AtlasDatabase()
        {
            // The empty list is assigned before Atlases exists. This works only because
            // UpdateFromFiles has nothing to loop over yet; a non-empty list here would reach
            // GetAtlas while Atlases is still null.
            AtlasFiles = new List<AtlasFilenameContainer>();
            Atlases = new Dictionary<string, AtlasEntity>();
            SpriteNames = new List<string>();
        }

        public void UpdateFromFiles()
        {
            foreach (AtlasFilenameContainer atlasfile in AtlasFiles)
            {
                GetAtlas(atlasfile.Filename);
            }
        }

        public TextureAtlas GetAtlas(string filename)
        {
            if (string.IsNullOrEmpty(filename) == true)
            {
                return null;
            }

            AtlasEntity atlas = null;
            // An entry is stored even when LoadData found no file, so later calls for that name
            // return null without trying to read the file again.
            if (Atlases.TryGetValue(filename, out atlas) == false)
            {
                atlas = new AtlasEntity();
                atlas.LoadData(filename);
                Atlases[filename] = atlas;
            }

            return atlas.AtlasData;
        }
    }
}
