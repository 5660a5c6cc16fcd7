/*
 * Hardware option whose constructor sets Type, Manufacturer and Model and then looks up its
 * description in the Options_Hard table of the manufacturer's file, so creating one touches the
 * database. Any lookup failure, including a null argument, sets "Not In Database", while a missing
 * file leaves Description empty. Both GetProperties overloads return empty lists.
 */
using System;
using System.Collections.Generic;
using galririo_engine.Models.EquipmentList.Additional;
using galririo_engine.SqliteInteraction;

namespace galririo_engine.Models.EquipmentList
{
/// <summary>
/// Аппаратная опция имеет собственный блок на чертеже.
/// </summary>
public class HardOption : Option
{
    public HardOption(string manufacturer, string model)
    {
        Type = "Hard Option";
        Manufacturer = manufacturer;
        Model = model;
        GetDescription();
    }

    public List<Connector> Ins { get; private set; }
    public List<Connector> Outs { get; private set; }
    public override void GetDescription()
    {
        try
        {
            Description = SqliteMethods.GetHardOptionDescription(Manufacturer, Model);
        }
        catch
        {
            Description = "Not In Database";
        }
    }

    public override List<AdditionalInformation> GetProperties()
    {
        return new List<AdditionalInformation>();
    }

    public override List<AdditionalInformation> GetProperties(string filePath)
    {
        return new List<AdditionalInformation>();
    }
    }
}
