/*
 * Describes room templates. For each room slot, a TemplateContentList names the allowed content
 * and a default. RoomTemplate keeps the wallpaper and shell lists apart from one list per numbered
 * content slot, and GetContent maps a ContentSlot value onto the matching list.
 * TemplateContentConverter and the implicit operators build a list from a comma-separated string,
 * from a string sequence or from a List<string>, and read it back as its strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Syriren.Simulation.Databases
{
    #region TemplateContentList

    /// <summary>
    /// An entity that defines the lists for a slot in a room. Includes the list of available stuff and the the default item, but also includes suggestions
    /// for where it should be placed in the scene and how big it should be (used by the action planner)
    /// </summary>
    public class TemplateContent
    {
        [ListName("Content"), Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Content { get; set; }
    }
    public class TemplateContentConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(IEnumerable<string>))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string )
            {
                // Splits on commas without trimming, so "a, b" gives "a" and " b", and an empty
                // string gives one empty entry.
                string[] strings = (value as string).Split(new char[] { ',' });
                return new TemplateContentList(strings);
            }
            else if (value is IEnumerable<string>)
                return new TemplateContentList(value as IEnumerable<string>);
            return base.ConvertFrom(context, culture, value);
        }


        public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(IEnumerable<string>))
                return true;

            return base.CanConvertTo(context, sourceType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(IEnumerable<string>))
            {
                // The value must be a TemplateContentList; anything else leaves content null, and
                // reading AvailableContent then throws.
                TemplateContentList content = value as TemplateContentList;
                return content.AvailableContent;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    [Serializable]
    [TypeConverter(typeof(TemplateContentConverter))]
    public class TemplateContentList
    {
        [Editor(typeof(CheckedListBoxUITypeEditor), typeof(UITypeEditor)), ListName("Content")]
        public List<string> AvailableContent { get; set; }
        public string DefaultContent {get;set;}
        
        public Vector2 Location { get; set; }
        public Vector2 Size { get; set; }
        public Vector2 UILocation { get; set; }

        /// <summary>
        /// Copies the strings into a new list, so later changes to stuff are not seen here.
        /// </summary>
        public TemplateContentList(IEnumerable<string> stuff)
        {
            // We don't do anything with the location and size at the moment - that's something we're going to use only with the action planner
            AvailableContent = new List<string>();
            AvailableContent.AddRange(stuff);
        }

        public TemplateContentList()
        {
            AvailableContent = new List<string>();

        }
        
        public static implicit operator TemplateContentList(List<string> wtf)
        {
            return new TemplateContentList(wtf);
        }
        /// <summary>
        /// Returns the list itself, not a copy, so edits made through the converted
        /// List&lt;string&gt; change this object.
        /// </summary>
        public static implicit operator List<string>(TemplateContentList incoming)
        {
            return incoming.AvailableContent;
        }
        /// <summary>
        /// Shows the default in brackets, then at most the first five entries, then the count when
        /// there are more than five. With default "Oak" and seven entries the result is "[Oak] ...
        /// (a, b, c, d, e) + 7 more."; the number is the whole count, not the remainder.
        /// </summary>
        public override string ToString()
        {
            string output = "";
            if (String.IsNullOrEmpty(this.DefaultContent) == true)
                output += "[no default] ... (";
            else
                output += "[" + DefaultContent + "] ... (";
            
            for (int i = 0; i < this.AvailableContent.Count() && i < 5; ++i)
            {
                if (i > 0) output += ", ";
                output += AvailableContent[i];
            }
            
            output += ")";
            
            if (this.AvailableContent.Count > 5)
                output += " + " + this.AvailableContent.Count + " more.";

            return output;
        }
    }

    #endregion

    public class RoomTemplatesDatabase : List<RoomTemplate>
    {
    }


    /// <summary>
    /// Defines the lists for contents in a room
    /// </summary>
    public class RoomTemplate
    {
        #region Consts

        /// <summary>
        /// Some names share a value: ContentSlotStart, ContentSlot0 and Furniture1 are all 2.
        /// ContentSlotCount is 8, one past ContentSlot5.
        /// </summary>
        public enum ContentSlot
        {
            Wallpaper = 0,
            Shell = 1,
            ContentSlotStart = 2,
            ContentSlot0 = 2,
            Furniture1 = 2,
            ContentSlot1 = 3,
            ContentSlot2 = 4,
            ContentSlot3 = 5,
            ContentSlot4 = 6,
            ContentSlot5 = 7,
            ContentSlotCount = 8
        };
        #endregion

        public string Name { get; set; }

        #region Valid Contents
        /// <summary>
        /// Indexed by slot value minus ContentSlotStart, so entry 0 serves ContentSlot0 and entry 5
        /// serves ContentSlot5.
        /// </summary>
        [Browsable(false)]
        public List<TemplateContentList> RoomContents { get; set; }
        #endregion

        public Vector2 RoomDimensions { get; set; }
        #region Default Settings

        [Editor(typeof(CheckedListBoxUITypeEditor), typeof(UITypeEditor)), ListName("Content")]
        public TemplateContentList AvailableWallpapers { get; set; }

        [Editor(typeof(CheckedListBoxUITypeEditor), typeof(UITypeEditor)), ListName("Content")]
        public TemplateContentList AvailableRoomShells { get; set; }

 
        #endregion

        /// <summary>
        /// Every list starts empty, and RoomContents has no entries, so GetContent returns null for
        /// each numbered slot until lists are added.
        /// </summary>
        public RoomTemplate()
        {
            AvailableWallpapers = new TemplateContentList();
            AvailableRoomShells = new TemplateContentList();
              RoomContents = new List<TemplateContentList>();

            
        }
        
        /// <summary>
        /// IF you use this function, then YOU MUST check for a null return value
        /// </summary>
        public TemplateContentList GetContent(ContentSlot slot)
        {
            switch (slot)
            {
                case ContentSlot.Wallpaper:
                    return this.AvailableWallpapers;
                case ContentSlot.Shell:
                    return AvailableRoomShells;
                default:
                    {
                        // Example: ContentSlot3 is 5, giving index 3, and a RoomContents holding
                        // only 2 lists returns null. ContentSlotCount (8) also lands here and
                        // gives index 6.
                        int iSlot = (int)slot - (int)ContentSlot.ContentSlotStart;
                        if (iSlot < this.RoomContents.Count())
                            return RoomContents[iSlot];
                        else
                            return null;
                    }
            }
            
        }

        public override string ToString()
        {
            return Name??"UNNAMED";
        }
    }
}
