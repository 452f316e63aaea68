/*
 * A type converter for directory properties that may hold placeholder codes such as
 * "{ApplicationData}". It offers the placeholder-based directories from CommonDirectories as a
 * drop-down and accepts any string. It checks a value by decoding it. It also adds a child
 * property, ActualPath, that shows the decoded path and passes edits back to the original
 * property. Derived converters choose the subfolder added to each standard value by overriding
 * GetSuffix.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Globalization;

using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    public class AdapterDirectoryNameConverter : TypeConverter
    {
        /// <summary>
        /// An empty suffix makes the standard values the bare placeholder codes.
        /// </summary>
        protected virtual string GetSuffix()
        {
            return string.Empty;
        }

        /// <summary>
        /// True only for a string that is neither empty nor blank, has no invalid path characters
        /// and is rooted after trimming, e.g. "  C:\Data " gives true and "Data\Logs" gives false.
        /// Placeholders are not decoded here, so "{ApplicationData}\x" gives false.
        /// </summary>
        public static bool IsValidFullPath(string path)
        {
            // Compare against the empty string gives zero or less for both null and the empty
            // string.
            if (string.Compare(path, string.Empty) <= 0)
            {
                return false;
            }

            string trimmedAndSubstitutedPath = path.Trim();
            if (string.Compare(trimmedAndSubstitutedPath, string.Empty) <= 0)
            {
                return false;
            }

            if (trimmedAndSubstitutedPath.IndexOfAny(Path.InvalidPathChars) >= 0)
            {
                return false;
            }

            if (Path.IsPathRooted(trimmedAndSubstitutedPath) == true)
            {
                return true;
            }

            return false;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Five entries, one per placeholder code, e.g. "{ApplicationData}\DrivingData" when
            // GetSuffix returns "DrivingData".
            TypeConverter.StandardValuesCollection values =
                new TypeConverter.StandardValuesCollection(CommonDirectories.GetAllDirectories(this.GetSuffix()));
            return values;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings pass through unchanged, so placeholders stay encoded in the stored value.
            if (value.GetType() == typeof(string))
            {
                return (string)value;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            if (value == null || value.GetType() != typeof(string))
            {
                return false;
            }

            string path = (string)value;

            string trimmedAndSubstitutedPath = path.Trim();
            if (string.Compare(trimmedAndSubstitutedPath, string.Empty) <= 0)
            {
                return false;
            }

            if (trimmedAndSubstitutedPath.IndexOfAny(Path.InvalidPathChars) >= 0)
            {
                return false;
            }

            // The returned path is not used. The call is made for the exceptions that decoding or
            // Path.GetFullPath raise, such as an IOException for an unknown placeholder code, and
            // those leave IsValid as exceptions rather than as a false result.
            CommonDirectories.CheckPath(trimmedAndSubstitutedPath, false);
            return base.IsValid(context, value);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                                                                   Attribute[] attributes)
        {
            // The child property is offered only when the context supplies the property being
            // edited; otherwise the collection is empty.
            if (context != null && context.PropertyDescriptor != null)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[]
                    {
                       new DecodedPropertyDescriptor(context, context.PropertyDescriptor)
                    });
            }
            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        /// <summary>
        /// Child descriptor built on the edited property's descriptor. It reads the owning value as
        /// an encoded path and shows it decoded, and it writes through the original descriptor.
        /// </summary>
        private class DecodedPropertyDescriptor : PropertyDescriptor
        {
            private readonly ITypeDescriptorContext m_context;
            private readonly PropertyDescriptor m_originalDescriptor;

            public DecodedPropertyDescriptor(ITypeDescriptorContext context, PropertyDescriptor originalDescriptor)
                : base(originalDescriptor)
            {
                m_context = context;
                m_originalDescriptor = originalDescriptor;
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type ComponentType
            {
                get { return m_originalDescriptor.ComponentType; }
            }

            public override Type PropertyType
            {
                get { return m_originalDescriptor.PropertyType; }
            }

            public override string Name
            {
                get { return "ActualPath"; }
            }

            public override string DisplayName
            {
                get { return "ActualPath"; }
            }

            public override TypeConverter Converter
            {
                get { return TypeDescriptor.GetConverter(typeof(string)); }
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            /// <summary>
            /// The component argument is not used; the value goes to the object that owns the
            /// original property, taken from the context.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                m_originalDescriptor.SetValue(m_context.Instance, value);
            }

            public override object GetValue(object component)
            {
                // Here the component is the parent property's own string value, so the cast
                // expects a string; e.g. "{ApplicationBase}\Results" shows as the full path of
                // Results under the application base folder.
                return CommonDirectories.DecodeDirectoryName((string)component);
            }
        }
    }
}
