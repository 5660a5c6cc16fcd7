/*
 * Reads the attribute values of an AutoCAD block reference into a tag-to-text dictionary and
 * builds an equipment item from them. GetDeviceFromBlockReference fetches the attributes with
 * GetAttributes, then GetDeviceInformation picks the item type from whichever name tag is present.
 * For devices, it also calls Connectors.GetConnectors to collect connector points from the block's
 * geometry. The other two public methods read or write a single attribute by tag inside a
 * transaction supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using galririo_engine.Models.EquipmentList;
using Autodesk.AutoCAD.DatabaseServices;

namespace galririo_engine.CadInteraction {
    public static class GetDataDevice {
        public static GalririoItem GetDeviceFromBlockReference(Database db, ObjectId id, Transaction tr = null) {
            // Without a caller transaction, one is started and committed here. With one, the
            // caller owns it and nothing is committed, which lets GetInfo scan a whole model space
            // in one transaction.
            if (tr == null)
                using (tr = db.TransactionManager.StartTransaction()) {
                    var att = GetAttributes(tr, id);
                    var br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

                    var item = GetDeviceInformation(ref att, db, br);

                    tr.Commit();
                    return item;
                }

            var br2 = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

            var att2 = GetAttributes(tr, id);

            var item2 = GetDeviceInformation(ref att2, db, br2);
            return item2;
        }

        public static Dictionary<string, string> GetAttributes(Transaction tr, ObjectId id) {
            var dict = new Dictionary<string, string>();

            var br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
            var attCol = br.AttributeCollection;


            foreach (ObjectId oRObj in attCol)
            {
                var oAttRef = tr.GetObject(oRObj, OpenMode.ForRead) as AttributeReference;
                // Dictionary.Add throws ArgumentException if a block has two attributes with the
                // same tag, and an id that is not a block reference leaves br null. In both cases
                // callers get an exception rather than a partial dictionary.
                dict.Add(oAttRef.Tag, oAttRef.TextString);
            }

            return dict;
        }

        private static GalririoItem GetDeviceInformation(ref Dictionary<string,string> dict, Database db, BlockReference br) {
            // The first tag found decides the type, checked in the order SYSNAME, PATCHNAME,
            // TERMNAME, RACKNAME. Each branch reads its other tags through the indexer, so a
            // missing one such as LOCATION throws KeyNotFoundException.
            if (dict.ContainsKey("SYSNAME")) {
                var item = new Device {
                    Type = "Device",
                    Sysname = dict["SYSNAME"],
                    Location = dict["LOCATION"]
                };
                Connectors.GetConnectors(br, item, db);
                // The first space-separated word of MODEL becomes the manufacturer and the rest
                // becomes the model: "ABC Switch 24" gives "ABC" and "Switch 24". A one-word MODEL
                // gives an empty model string.
                var spl = dict["MODEL"].Split(' ').ToList();
                item.Manufacturer = spl.First();
                item.Model = string.Join(" ", spl.GetRange(1, spl.Count - 1));
                // Only the first word of POWER is parsed, using invariant culture: "150 W" gives
                // 150, with a dot as the decimal separator whatever the system locale.
                item.Power = double.Parse(dict["POWER"].Split(' ').ElementAt(0), CultureInfo.InvariantCulture);
                item.IP = dict["IP"];
                item.Ip = dict["IP"];
                // Any tag containing OPTION but not HARD becomes a soft option, and any tag
                // containing HARD becomes a hard option, with or without OPTION. Each option gets
                // the device's manufacturer and a quantity of 1.
                var softRelevant = dict.Keys.ToList().Where(x => x.Contains("OPTION") && !x.Contains("HARD")).ToList();
                foreach (var soft in softRelevant) {
                    var newSoft = new SoftOption(
                        item.Manufacturer,
                        dict[soft]
                    )
                    {
                        Quantity = 1
                    };

                    item.SoftOptions.Add(newSoft);
                }

                var hardRelevant = dict.Keys.ToList().Where(x => x.Contains("HARD")).ToList();
                foreach (var hard in hardRelevant) {
                    var newHard = new HardOption(
                        item.Manufacturer,
                        dict[hard]
                    )
                    {
                        Quantity = 1
                    };

                    item.HardOptions.Add(newHard);
                }

                return item;
            }

            if (dict.ContainsKey("PATCHNAME")) {
                var item = new PatchPanel {
                    Type = "Patch Panel",
                    Sysname = dict["PATCHNAME"],
                    Location = dict["LOCATION"],
                    Description = $"Patch Panel, Size is {dict["QUANTITY"]}, Depth is {dict["PATCHDEPTH"]}, Connectors: {dict["TYPE"]}"
                };

                return item;
            }

            if (dict.ContainsKey("TERMNAME")) {
                var item = new TerminationPanel {
                    Type = "Termination Panel",
                    Sysname = dict["TERMNAME"],
                    Location = dict["LOCATION"],
                    Description = $"Term Panel, Size is {dict["TERMHEIGHT"]}, Depth is {dict["TERMDEPTH"]}, Connectors: {dict["FULL DESCRIPTION"]}"
                };
                return item;
            }

            if (dict.ContainsKey("RACKNAME")) {
                var item = new Rack {
                    Type = "Rack",
                    Sysname = dict["RACKNAME"],
                    Description = $"Rack, {dict["SIZE"]} units, depth {dict["DEPTH"]}"
                };
                return item;
            }

            // When no recognised tag is present, a fresh Device is returned; GetInfo tests its
            // Sysname with IsNullOrEmpty before keeping an item.
            return new Device();
        }

        public static string GetAttributeReferenceValue(Transaction tr, ObjectId id, string tag) {
            var value = "";

            var br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
            var attCol = br.AttributeCollection;


            foreach (ObjectId oRObj in attCol)
            {
                var oAttRef = tr.GetObject(oRObj, OpenMode.ForRead) as AttributeReference;
                // The tag comparison is ordinal and case-sensitive. The first match wins, and an
                // absent tag yields an empty string.
                if (oAttRef.Tag == tag)
                {
                    value = oAttRef.TextString;
                    break;
                }
            }

            return value;
        }

        public static void SetAttributeReferenceValue(Transaction tr, ObjectId id, string tag, string newValue) {
            var br = tr.GetObject(id, OpenMode.ForWrite) as BlockReference;
            var attCol = br.AttributeCollection;


            foreach (ObjectId oRObj in attCol)
            {
                // Each attribute up to the match is opened for write. The new text only persists
                // if the caller commits the transaction.
                var oAttRef = tr.GetObject(oRObj, OpenMode.ForWrite) as AttributeReference;
                if (oAttRef.Tag == tag)
                {
                    oAttRef.TextString = newValue;
                    break;
                }
            }
        }
    }
}
