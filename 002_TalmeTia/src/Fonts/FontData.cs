/*
 * Describes a bitmap font loaded from XML: face settings, shared line metrics, texture pages, one
 * rectangle and offset set per glyph, and kerning pairs, each bound to the element and attribute
 * names given in its XmlAttribute and XmlArrayItem markings. Load reads a file through
 * XmlSerializer and then builds KerningLookup from the kerning array. GetKerning reads only that
 * lookup, so it returns real amounts only on instances produced by Load. GetCharacter scans the
 * glyph array directly.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using TalmeTia.Loaders;

namespace TalmeTia.Fonts
{
  [Serializable()]
  [XmlRoot("font")]
  public class FontData
  {
    [Serializable()]
    [XmlRoot("info")]
    public class Info
    {
      [XmlAttribute("face")]
      public String Face { get; set; }
      [XmlAttribute("size")]
      public Int32 Size { get; set; }
      [XmlAttribute("bold")]
      public Boolean Bold { get; set; }
      [XmlAttribute("italic")]
      public Boolean Italic { get; set; }
      [XmlAttribute("charset")]
      public String CharSet { get; set; }
      [XmlAttribute("unicode")]
      public Boolean Unicode { get; set; }
      [XmlAttribute("stretchH")]
      public Single StretchH { get; set; }
      [XmlAttribute("smooth")]
      public Boolean Smooth { get; set; }
      [XmlAttribute("aa")]
      public Boolean AntiAliased { get; set; }
      [XmlAttribute("padding")]
      public String Padding { get; set; }
      [XmlAttribute("spacing")]
      public String Spacing { get; set; }
      [XmlAttribute("outline")]
      public Int32 Outline { get; set; }
    }

    [Serializable()]
    [XmlRoot("common")]
    public class Common
    {
      [XmlAttribute("lineHeight")]
      public Int32 LineHeight { get; set; }
      [XmlAttribute("base")]
      public Int32 Base { get; set; }
      [XmlAttribute("scaleW")]
      public Int32 ScaleW { get; set; }
      [XmlAttribute("scaleH")]
      public Int32 ScaleH { get; set; }
      [XmlAttribute("pages")]
      public Int32 Pages { get; set; }
      [XmlAttribute("packed")]
      public Boolean Packed { get; set; }
      [XmlAttribute("alphaChnl")]
      public Int32 AlphaChannel { get; set; }
      [XmlAttribute("redChnl")]
      public Int32 RedChannel { get; set; }
      [XmlAttribute("greenChnl")]
      public Int32 GreenChannel { get; set; }
      [XmlAttribute("blueChnl")]
      public Int32 BlueChannel { get; set; }
    }

    [Serializable()]
    [XmlRoot("page")]
    public class Page
    {
      [XmlAttribute("id")]
      public Int32 ID { get; set; }
      [XmlAttribute("file")]
      public String TextureFilename { get; set; }
    }

    [Serializable()]
    [XmlRoot("char")]
    public class Char
    {
      [XmlAttribute("id")]
      public Int32 ID { get; set; }
      [XmlAttribute("x")]
      public Int32 X { get; set; }
      [XmlAttribute("y")]
      public Int32 Y { get; set; }
      [XmlAttribute("width")]
      public Int32 Width { get; set; }
      [XmlAttribute("height")]
      public Int32 Height { get; set; }
      [XmlAttribute("xoffset")]
      public Int32 XOffset { get; set; }
      [XmlAttribute("yoffset")]
      public Int32 YOffset { get; set; }
      [XmlAttribute("xadvance")]
      public Int32 XAdvance { get; set; }
      [XmlAttribute("page")]
      public Int32 Page { get; set; }
      [XmlAttribute("channel")]
      public Int32 Channel { get; set; }
    }

    [Serializable()]
    [XmlRoot("kerning")]
    public class Kerning
    {
      [XmlAttribute("first")]
      public Int32 First { get; set; }
      [XmlAttribute("second")]
      public Int32 Second { get; set; }
      [XmlAttribute("amount")]
      public Int32 Amount { get; set; }
    }

    /// <summary>
    /// With no XmlElement rename, XmlSerializer binds these to child elements named exactly after
    /// the properties, "info" and "common".
    /// </summary>
    public Info info { get; set; }
    public Common common { get; set; }

    /// <summary>
    /// Read from a wrapper element named after the property ("pages") whose children are "page"
    /// elements; chars and kernings below follow the same pattern.
    /// </summary>
    [XmlArrayItem("page")]
    public Page[] pages { get; set; }

    [XmlArrayItem("char")]
    public Char[] chars { get; set; }

    [XmlArrayItem("kerning")]
    public Kerning[] kernings { get; set; }

    /// <summary>
    /// XmlIgnore keeps this out of the XML, so it is empty until Load fills it. Each key packs the
    /// first character code into the low 32 bits and the second into the high 32 bits.
    /// </summary>
    [XmlIgnore]
    public Dictionary<UInt64, Int32> KerningLookup { get; private set; }

    public FontData()
    {
      this.KerningLookup = new Dictionary<UInt64, Int32>();
    }

    /// <summary>
    /// Builds the same packed key as Load and returns 0 when the pair has no entry. For example,
    /// 'A' (65) followed by 'V' (86) gives 65 | (86 &lt;&lt; 32) = 369367187521; a kerning entry
    /// with first=65 and second=86 is stored under that key.
    /// </summary>
    public Int32 GetKerning(char left, char right)
    {
      UInt64 lleft = (UInt64)left;
      UInt64 lright = (UInt64)right;
      UInt64 compound = lleft | (lright << 32);

      if (this.KerningLookup.ContainsKey(compound))
      {
        return this.KerningLookup[compound];
      }

      return 0;
    }

    /// <summary>
    /// Linear scan that returns the first glyph whose id equals the character code, e.g. 'A'
    /// matches id 65, or null when no glyph has that id.
    /// </summary>
    public Char GetCharacter(char c)
    {
      foreach (Char ch in this.chars)
      {
        if (ch.ID == c)
        {
          return ch;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns null when the file does not exist. The reader ignores DTDs and has no XmlResolver,
    /// so no external entities or documents are fetched while parsing.
    /// </summary>
    public static FontData Load(String filename)
    {
      FontData retval = null;

      if (FileSystem.FileExists(filename))
      {
        XmlSerializer s = new XmlSerializer(typeof(FontData));

        using (Stream stream = FileSystem.OpenReadStream(filename))
        using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
        {
          retval = s.Deserialize(reader) as FontData;

          // Files without a kerning section leave the array null and the lookup empty. If two
          // entries share the same pair, the later one overwrites the earlier one.
          if (retval.kernings != null)
          {
            foreach (Kerning k in retval.kernings)
            {
              UInt64 left = (UInt64)k.First;
              UInt64 right = (UInt64)k.Second;
              UInt64 compound = left | (right << 32);
              retval.KerningLookup[compound] = k.Amount;
            }
          }
        }
      }

      return retval;
    }
  }
}
