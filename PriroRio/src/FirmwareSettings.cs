/*
 * Holds per-device firmware settings as plain get/set properties over private fields, shaped for
 * XML serialization. The Version object is skipped and carried instead as FirmwareVersionString,
 * and the class map is a SerializableDictionary so its pairs are written out as items.
 */
using System;
using System.Xml.Serialization;
using Maintenance;


namespace PriroRio
{
    [Serializable]
    public class FirmwareSettings
    {
        string _strDevice;
        Version _vsnFirmwareVersion;
        string _strFileMatrix;
        string _strFileText;
        string _strFileUnit;
        string _strFileDefinition;
        string _strIdentifierMatrix;
        string _strPageToIgnore;
        string _strUnitTableName;
        SerializableDictionary<string, string> _arlClassMappingTable;

        public string DeviceName { get { return _strDevice; } set { _strDevice = value; } }

        [XmlIgnore]
        public Version FirmwareVersion { get { return _vsnFirmwareVersion; } set { _vsnFirmwareVersion = value; } }

        public string FirmwareVersionString { get { return (null == _vsnFirmwareVersion) ? null : _vsnFirmwareVersion.ToString((0 > _vsnFirmwareVersion.Build) ? 2 : 3); } set { _vsnFirmwareVersion = new Version(value); } }

        /// <summary>
        /// These three read through _vsnFirmwareVersion, so they throw while no version is set;
        /// Build reads -1 for a two-part version.
        /// </summary>
        [XmlIgnore]
        public int FirmwareVersionMajor { get { return _vsnFirmwareVersion.Major; } }

        [XmlIgnore]
        public int FirmwareVersionMinor { get { return _vsnFirmwareVersion.Minor; } }

        [XmlIgnore]
        public int FirmwareVersionBuild { get { return _vsnFirmwareVersion.Build; } }

        public string FileMatrix { get { return _strFileMatrix; } set { _strFileMatrix = value; } }

        public string FileText { get { return _strFileText; } set { _strFileText = value; } }

        public string FileUnit { get { return _strFileUnit; } set { _strFileUnit = value; } }

        public string FileDefinition { get { return _strFileDefinition; } set { _strFileDefinition = value; } }

        public string IdentifierMatrix { get { return _strIdentifierMatrix; } set { _strIdentifierMatrix = value; } }

        public string PageToIgnore { get { return _strPageToIgnore; } set { _strPageToIgnore = value; } }

        public string UnitTable { get { return _strUnitTableName; } set { _strUnitTableName = value; } }

        public SerializableDictionary<string, string> ClassMappingTable { get { return _arlClassMappingTable; } set { _arlClassMappingTable = value; } }
    }
}
