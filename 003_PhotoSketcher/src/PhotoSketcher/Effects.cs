/*
 * Holds two on/off switches for the picture-box button's press behaviour, with a converter that
 * reports exactly these two properties so a property grid can show the object as an expandable
 * entry.
 */
namespace PhotoSketcher
{
    using System;
    using System.ComponentModel;

    [Serializable]
    [TypeConverter(typeof(EffectsConverter))]
    public class Effects
    {
        public bool ClickEffect { get; set; }

        public bool TwoStateButton { get; set; }
    }

    public class EffectsConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetProperties(typeof(Effects));
        }
    }
}
