/*
 * Scans a DXF text file as pairs of a group-code line and a value line, and collects messages for
 * unsupported content in a dictionary: key 1 for the file version and key 2 for 3D polylines, each
 * added at most once. DXFReader holds a single current Pair that every parser reads through
 * GetPair and advances with Reload. Document loops over Section.CheckSection, which finds each
 * section marker and hands HEADER, BLOCKS and ENTITIES to the Section constructor. That
 * constructor checks the $ACADVER header value and passes every other pair to Record.CheckRecord.
 * CheckRecord sends POLYLINE and LWPOLYLINE entities to Entity.ProcessEntity and BLOCK to Block,
 * and any pair it does not act on is skipped with Reload.
 */
using System.Collections.Generic;
using System.IO;

namespace Matrix.ConfigurationTool.Validations
{
    public class Document
    {
        private string _filePath = null;

        /// <summary>
        /// Returns the collected messages; an empty dictionary means no unsupported content was
        /// found.
        /// </summary>
        public Dictionary<int, string> ValidateDXFDoc()
        {
            var validationMsg = new Dictionary<int, string>();
            DXFReader reader = new DXFReader(_filePath);

            try
            {
                // Keeps going until the current pair is group 0 with the value EOF; both
                // conditions must hold before the loop ends.
                while (!(reader.GetPair().value.Equals("EOF")) || !(reader.GetPair().group == 0))
                {
                    // When no section was recognised and the end has not been reached, one pair is
                    // skipped so the next CheckSection starts further on.
                    if (Section.CheckSection(reader, validationMsg) == null && reader.GetPair().value != "EOF")
                    {
                        reader.Reload();
                    }
                }
            }
            finally
            {
                // The reader is disposed even when a parser throws; the exception still reaches
                // the caller.
                reader.DisposeReader();
            }
            return validationMsg;
        }

        public Document(string filePath)
        {
            _filePath = filePath;
        }
    }

    public class DXFReader
    {
        private StreamReader fileReader;
        /// <summary>
        /// The single current pair, overwritten in place on every Reload.
        /// </summary>
        private Pair _pObj = new Pair();
        /// <summary>
        /// Opens the file and reads the first pair immediately, so GetPair is valid right after
        /// construction.
        /// </summary>
        public DXFReader(string filePath) => LoadFile(filePath);

        public void DisposeReader() => fileReader.Dispose();

        /// <summary>
        /// If opening or the first read fails, any opened reader is closed and the error is
        /// passed on to the caller.
        /// </summary>
        private void LoadFile(string filePath)
        {
            try
            {
                fileReader = new StreamReader(File.OpenRead(filePath));
                _pObj.LoadPair(fileReader);
            }
            catch (System.Exception)
            {
                if (fileReader != null)
                {
                    fileReader.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// Consumes the next two lines; ReadLine returns null at end of stream, so the Trim in
        /// LoadPair throws if fewer than two lines remain.
        /// </summary>
        public void Reload() => _pObj.LoadPair(fileReader);

        /// <summary>
        /// Returns the same Pair instance on every call, so a reference kept earlier shows the new
        /// contents after Reload.
        /// </summary>
        public Pair GetPair() => _pObj;
    }

    public class Pair
    {
        public int group;
        public string value;

        public Pair()
        {
            group = 0;
            value = string.Empty;
        }

        public void LoadPair(StreamReader reader)
        {
            // If the code line is not an integer, TryParse sets group to 0, so that pair is read
            // like an entity or section marker.
            int.TryParse(reader.ReadLine().Trim(), out group);
            value = reader.ReadLine().Trim();
        }
    }

    public class Point
    {
        private double _x;
        private double _y;
        private double _z;

        public Point()
        {
            _x = 0.0;
            _y = 0.0;
            _z = 0.0;
        }
        public double X() => _x;

        public double Y() => _y;

        public double Z() => _z;

        public void SetX(double x) => _x = x;

        public void SetY(double y) => _y = y;

        public void SetZ(double z) => _z = z;
    }

    public class Record
    {
        /// <summary>
        /// Returns a new PolyLine, LwPolyLine or Block when the current pair is a group-0 marker
        /// with one of those names; otherwise it returns null after skipping one pair, so the
        /// calling loop always advances.
        /// </summary>
        public static Record CheckRecord(DXFReader reader, Dictionary<int, string> valMsg)
        {
            Record record = null;
            Pair pObj = reader.GetPair();
            int group = pObj.group;
            if (group == 0)
            {
                if (pObj.value == "POLYLINE")
                {
                    record = new PolyLine(reader, valMsg);
                }
                else if (pObj.value == "BLOCK")
                {
                    record = new Block(reader, valMsg);
                }
                else if (pObj.value == "LWPOLYLINE")
                {
                    record = new LwPolyLine(reader, valMsg);
                }
                else
                {
                    reader.Reload();
                }

            }
            else
            {
                reader.Reload();
            }
            return record;
        }
    }

    public class Entity : Record
    {
        /// <summary>
        /// Name taken from the group-0 marker; it is only stored.
        /// </summary>
        private string entityName;

        public void ProcessEntity(DXFReader reader, Dictionary<int, string> valMsg)
        {
            // Reads the entity's attribute pairs up to the next group-0 marker, collecting the
            // group-70 flag and the group 210/220/230 extrusion vector.
            if (reader.GetPair().group == 0)
            {
                entityName = reader.GetPair().value;
                reader.Reload();
                string value = string.Empty;
                Point point = new Point();
                while (reader.GetPair().group != 0)
                {
                    Pair pObj = reader.GetPair();
                    var group = pObj.group;
                    switch (group)
                    {
                        case 70:
                            value = pObj.value;
                            break;
                        case 210:
                            point.SetX(System.Convert.ToDouble(pObj.value, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case 220:
                            point.SetY(System.Convert.ToDouble(pObj.value, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case 230:
                            point.SetZ(System.Convert.ToDouble(pObj.value, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                    }
                    // The test runs after every pair, using the accumulated point but only the
                    // flag set in this same iteration. For example, a 70 pair with value 8
                    // triggers it at once, and so does a 210 pair with a nonzero X.
                    PolyLine3DValidator valDXF = new PolyLine3DValidator(value, point);
                    if (valDXF.ValidateDXF())
                    {
                        if (!(valMsg.ContainsKey(2)))
                        {
                            valMsg.Add(2, "3D polylines not supported");
                        }
                        // After a match, the remaining attributes are left to the caller's loops,
                        // which skip non-zero groups one by one.
                        reader.Reload();
                        break;
                    }
                    else
                    {
                        // Clearing the flag means a later pair's check sees only the extrusion
                        // vector.
                        value = string.Empty;
                    }
                    reader.Reload();
                }
            }
        }
    }

    public class PolyLine : Entity
    {
        /// <summary>
        /// Reads the entity immediately; the object only selects this reading path.
        /// </summary>
        public PolyLine(DXFReader reader, Dictionary<int, string> valMsg)
        {
            ProcessEntity(reader, valMsg);
        }
    }

    public class LwPolyLine : Entity
    {
        public LwPolyLine(DXFReader reader, Dictionary<int, string> valMsg)
        {
            ProcessEntity(reader, valMsg);
        }
    }

    public class Block : Record
    {
        List<Record> records = new List<Record>();

        /// <summary>
        /// Skips the BLOCK marker and its attribute pairs, reads contained records until ENDBLK
        /// while stepping over SEQEND markers, then skips ENDBLK and its attributes.
        /// </summary>
        public Block(DXFReader reader, Dictionary<int, string> valMsg)
        {
            if (reader.GetPair().group == 0)
            {
                if (reader.GetPair().value.Equals("BLOCK"))
                {
                    reader.Reload();
                    while (reader.GetPair().group != 0)
                    {
                        reader.Reload();
                    }
                    while (!((reader.GetPair().group == 0) && (reader.GetPair().value == "ENDBLK")))
                    {
                        if (!((reader.GetPair().group == 0) && (reader.GetPair().value == "SEQEND")))
                        {
                            Record rObj = CheckRecord(reader, valMsg);
                        }
                        else if (reader.GetPair().value == "SEQEND")
                        {
                            reader.Reload();
                        }

                    }
                    if (reader.GetPair().value == "ENDBLK")
                    {
                        reader.Reload();
                        while (reader.GetPair().group != 0)
                        {
                            reader.Reload();
                        }
                    }
                }
            }
        }
    }

    public class Section
    {
        string name;
        List<Record> records = new List<Record>();

        /// <summary>
        /// Expects the current pair to be the group-2 section name. It then walks pairs until
        /// group-0 ENDSEC or any pair whose value is EOF, and finally consumes ENDSEC.
        /// </summary>
        public Section(DXFReader reader, Dictionary<int, string> valMsg)
        {
            if (reader != null)
            {
                if (reader.GetPair().group == 2)
                {
                    name = reader.GetPair().value;
                    reader.Reload();
                    while (!((reader.GetPair().group == 0) && (reader.GetPair().value == "ENDSEC")) && !(reader.GetPair().value == "EOF"))
                    {
                        Pair pObj = reader.GetPair();
                        int group = pObj.group;
                        if (group == 9)
                        {
                            // $ACADVER is a group-9 header variable; its value sits in the next
                            // pair, which the Reload makes current.
                            if (pObj.value == "$ACADVER")
                            {
                                reader.Reload();
                                DXFVersionValidator valVer = new DXFVersionValidator(reader.GetPair().value);
                                if (valVer.ValidateDXF())
                                {
                                    if (!(valMsg.ContainsKey(1)))
                                    {
                                        valMsg.Add(1, "File version not supported");
                                    }
                                }
                            }
                        }
                        if (!((reader.GetPair().group == 0) && (reader.GetPair().value == "SEQEND")))
                        {
                            // Hands the pair to CheckRecord, which either parses a known record or
                            // skips one pair; the version value pair read above is skipped this
                            // way.
                            Record rObj = Record.CheckRecord(reader, valMsg);
                        }
                        else
                        {
                            reader.Reload();
                        }
                    }
                    if (reader.GetPair().group == 0)
                    {
                        if (reader.GetPair().value == "ENDSEC")
                        {
                            reader.Reload();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips to the next group-0 pair, then, unless it is EOF or ENDSEC, steps to the following
        /// pair and dispatches on its group-2 name. Unlisted names such as other sections return
        /// null with the name left as the current pair.
        /// </summary>
        public static Section CheckSection(DXFReader reader, Dictionary<int, string> valMsg)
        {
            Section sec = null;
            while (reader.GetPair().group != 0)
            {
                reader.Reload();
            }
            if (reader.GetPair().group == 0)
            {
                if (reader.GetPair().value != "EOF")
                {
                    if (reader.GetPair().value != "ENDSEC")
                    {
                        reader.Reload();
                        Pair pObj = reader.GetPair();
                        if (pObj.group == 2)
                        {
                            if (pObj.value == "HEADER")
                            {
                                sec = new Header(reader, valMsg);
                            }
                            else if (pObj.value == "BLOCKS")
                            {
                                sec = new Blocks(reader, valMsg);
                            }
                            else if (pObj.value == "ENTITIES")
                            {
                                sec = new Entities(reader, valMsg);
                            }
                        }
                    }
                }
            }
            return sec;
        }

        public string GetName() => name;
    }

    /// <summary>
    /// Header, Blocks and Entities only reuse the Section constructor; the type records which
    /// section name was matched.
    /// </summary>
    public class Header : Section
    {
        public Header(DXFReader reader, Dictionary<int, string> valMsg) : base(reader, valMsg)
        {
        }
    }

    public class Blocks : Section
    {
        public Blocks(DXFReader reader, Dictionary<int, string> valMsg) : base(reader, valMsg)
        {
        }
    }

    public class Entities : Section
    {
        public Entities(DXFReader reader, Dictionary<int, string> valMsg) : base(reader, valMsg)
        {
        }
    }

    /// <summary>
    /// Reports true, meaning unsupported, for versions above 1027.
    /// </summary>
    public class DXFVersionValidator : IDXFValidator
    {
        private string _version = null;

        public DXFVersionValidator(string version)
        {
            _version = version;
        }

        public bool ValidateDXF()
        {
            // The first two characters are dropped and the rest parsed as an integer: "AC1032"
            // gives 1032 > 1027 and true, while "AC1027" gives false. A tail that is not digits
            // makes Convert.ToInt32 throw.
            return (System.Convert.ToInt32(_version.Substring(2)) > 1027) ? true : false;
        }
    }

    public class PolyLine3DValidator : IDXFValidator
    {
        string _poly3dFlag;
        Point _extrusionVector;

        public PolyLine3DValidator(string poly3dFlag, Point extrusionVector)
        {
            _poly3dFlag = poly3dFlag;
            _extrusionVector = extrusionVector;
        }

        /// <summary>
        /// True when flag 70 has bit 8 or bit 16 set, or when the extrusion vector has a nonzero X
        /// or Y. Combined bit values such as 9 also match.
        /// </summary>
        public bool ValidateDXF()
        {
            bool polyline3d = false;
            bool arbitraryaxisAlgorithm = false;
            if (!(string.IsNullOrEmpty(_poly3dFlag)) &&
                (_poly3dFlag != null) && (_poly3dFlag != "0"))
            {
                // For example, flag "24" gives 24 & 8 = 8 and matches; flag "1" has neither bit,
                // so only the vector decides. A non-numeric flag makes Convert.ToInt32 throw.
                if (((System.Convert.ToInt32(_poly3dFlag) & 8) != 0) || ((System.Convert.ToInt32(_poly3dFlag) & 16) != 0))
                {
                    polyline3d = true;
                }
            }

            if (_extrusionVector != null)
            {
                // Z is never checked, so a vector with X and Y both 0 passes whatever its Z.
                if (_extrusionVector.X() != 0.0 || _extrusionVector.Y() != 0.0)
                {
                    arbitraryaxisAlgorithm = true;
                }
            }

            return (polyline3d == true || arbitraryaxisAlgorithm == true) ? true : false;
        }
    }
}
