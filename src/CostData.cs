/*
 * Holds one cost formula string, read from the "fml" key.
 */
using System.Xml;
using ValsaNor;

public class CostData: ControlData {
    public override void Init(XmlElement xml) {
        base.Init(xml);
        fml = GetString(xml,"fml");
    }
    public string fml { get; private set; }
}
