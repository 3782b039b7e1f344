/// <summary>
/// Button sets for AlertPanel.Show, passed as (uint); each value is a combination of the
/// AlertPanel flags.
/// </summary>
public enum AlertPanelType : uint
{
    CancelAndYes = AlertPanel.CANCEL | AlertPanel.YES,
}
