/*
 * Base for guess chests that can be greyed out. Disable sets the flag, saves the current material
 * and swaps in a grey one. Closing the panel clears the flag and restores the saved material.
 */
using UnityEngine;

public class PartyGuessChest : PartyChest
{
    public string info;

    protected bool disabled;
    protected Material defaultMaterial;
    
    #region 按钮响应函数
    private void Enable()
    {
        disabled = false;
        if(defaultMaterial != null)
            icon.material = defaultMaterial;
    }

    public void Disable()
    {
        disabled = true;
        defaultMaterial = icon.material;
        icon.material = ResourceManager.Get<Material>("Effect", "GraySpriteMaterial");
    }

    #endregion

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        Enable();
    }
}
