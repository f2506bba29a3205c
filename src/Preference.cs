/*
 * Keeps the player's settings in static fields. Each field is loaded from its Storage cell, and
 * each Save method updates the field and the cell together. A car's color and skin share one short
 * per car name in the nested Record, packed as two 8-bit fields. That record is persisted only by
 * SaveCarCustomisation, which AppController calls on quit. Load or CreateProfile must run before
 * any field is read, and CreateProfile stores miles for English regions before loading.
 */
using System;
using System.Collections.Generic;

public static class Preference
{
    /// <summary>
    /// Color takes bits 0-7 and skin takes bits 8-15 of a car's customisation value.
    /// </summary>
    const int colorBits = 8;
    const int skinBits = 8;

    public static Blur blur;
    public static BrakingAssistance brakingAssistance;
    public static Camera camera;
    public static CarGhost carGhost;
    public static Control control;
    public static bool fpsLimit;
    public static MeasureUnit measureUnit;
    public static Music music;
    static Record record;

    public static bool IsTouchControl => MainMenu.Control.IsTouch(control);
    public static int FPSLimit => fpsLimit ? 30 : 60;

    public enum Blur
    {
        Disabled,
        Weak,
        Strong,
    }

    public enum BrakingAssistance
    {
        Disabled,
        Enabled,
    }

    public enum Camera
    {
        Behind,
        Bonnet,
        Bumper,
    }

    public enum CarGhost
    {
        Disabled,
        Your,
        Fastest,
        Silver,
        Gold,
        Platinum,
    }

    public enum Control
    {
        Recommend,
        Simple,
        Arrows,
        Wheel,
        Accelerometer,
        Joystick,
        Keyboard,
        SteeringWheel,
    }

    public enum MeasureUnit
    {
        KM,
        Mile,
    }

    public enum Music
    {
        Disabled,
        Enabled,
    }

    public static void CreateProfile()
    {
        if (Region.IsEnglish)
            Save(MeasureUnit.Mile);

        Load();
    }

    public static void Load()
    {
        LoadRecord();

        blur = Storage.Get(ByteCell.Blur, Blur.Weak);
        brakingAssistance = (BrakingAssistance)Storage.Get(ByteCell.BrakingAssistance);
        camera = (Camera)Storage.Get(ByteCell.Camera);
        carGhost = Storage.Get(ByteCell.CarGhost, CarGhost.Silver);
        control = Storage.Get(ByteCell.Control, Control.Keyboard);
        fpsLimit = Storage.Get(BoolCell.FPSLimit);
        music = Storage.Get(ByteCell.Music, Music.Enabled);
        measureUnit = (MeasureUnit)Storage.Get(ByteCell.MeasureUnit);
    }

    public static void LoadRecord()
    {
        record = new Record();
        // A new Record is filled in place through its LoadFromText, so entries from an earlier
        // load are dropped.
        Storage.Get(StringCell.CarCustomisation, record);
    }

    public static void Save(Blur value)
    {
        blur = value;
        Storage.Set(ByteCell.Blur, blur);
    }

    public static void Save(BrakingAssistance value)
    {
        brakingAssistance = value;
        Storage.Set(ByteCell.BrakingAssistance, brakingAssistance);
    }

    public static void Save(Camera value)
    {
        camera = value;
        Storage.Set(ByteCell.Camera, camera);
    }

    public static void Save(CarGhost value)
    {
        carGhost = value;
        Storage.Set(ByteCell.CarGhost, carGhost);
    }

    public static void Save(Control value)
    {
        control = value;
        Storage.Set(ByteCell.Control, control);
    }

    public static void Save(Music value)
    {
        music = value;
        Storage.Set(ByteCell.Music, music);
    }

    public static void Save(MeasureUnit value)
    {
        measureUnit = value;
        Storage.Set(ByteCell.MeasureUnit, measureUnit);
    }

    public static void SaveFPSLimit(bool value)
    {
        fpsLimit = value;
        Storage.Set(BoolCell.FPSLimit, fpsLimit);
    }

    public static void SaveCarCustomisation() => Storage.Set(StringCell.CarCustomisation, record);

    /// <summary>
    /// Example: a stored value of 0x0305 gives color 5 and skin 3; a car name not seen before is
    /// added with 0, so it reads color 0 and skin 0.
    /// </summary>
    public static int GetCarColor(string name) => record.GetCarCustomisation(name).GetBit(0, colorBits);
    public static int GetCarSkin(string name) => record.GetCarCustomisation(name).GetBit(colorBits, skinBits);

    public static void SetCarColor(string name, int colorId) => record.SetCarCustomisation(name, colorId, colorBits, 0);
    public static void SetCarSkin(string name, int skinId) => record.SetCarCustomisation(name, skinId, skinBits, colorBits);

    [Serializable]
    class Record : IConvertibleToText, IWritableData
    {
        /// <summary>
        /// Each short packs the two 8-bit fields into 16 bits.
        /// </summary>
        readonly Dictionary<string, short> carCustomisations;

        public Record()
        {
            carCustomisations = new Dictionary<string, short>();
        }

        public int GetCarCustomisation(string carName)
        {
            // An unknown name is inserted with 0, which also makes it valid for
            // SetCarCustomisation.
            if (carCustomisations.TryGetValue(carName, out short customisation))
                return customisation;

            carCustomisations.Add(carName, 0);
            return 0;
        }

        public void LoadFromText(Parser parser)
        {
            // Reads name and number pairs until the text ends, in the order ToText writes them; a
            // repeated name makes Dictionary.Add throw.
            while (!parser.IsEnd)
                carCustomisations.Add(parser.GetWord(), (short)parser.Int);
        }

        public void SetCarCustomisation(string name, int value, int length, int pos)
        {
            // The indexer throws for a name that GetCarCustomisation has not added yet. Only the
            // length bits starting at pos are replaced.
            short customisation = carCustomisations[name];
            carCustomisations[name] = (short)IntUtils.SetFixedLengthBitValue(customisation, value, length, pos);
        }

        public void ToText(DataWriter writer)
        {
            foreach (string key in carCustomisations.Keys)
                writer.Write(key, carCustomisations[key]);
        }
    }
}
