/*
 * ContentPanel that shows a spell icon in a MegaImage, but only for rules of its configured
 * upgrade type. CreateSpell sets the sprite from the rule's icon name, and SetDecolor passes an
 * amount through. PutSpell clears the sprite, destroys the material and drops it.
 */
using System;
using Brimedor;
using Brimedor.Village;
using TrollsModel.Rules;
using UnityEngine;

[Serializable]
public class SpellPreview : Brimedor.ContentPanel
{
    [SerializeField] private UpgradeType upgradeType;
    [SerializeField] private Brimedor.UI.MegaImage image;

    /// <summary>
    /// True from a CreateSpell that set a sprite until PutSpell clears it.
    /// </summary>
    public bool HasSpell
    {
        get { return image != null && image.sprite != null; }
    }

    public void SetDecolor(float amount)
    {
        if(image != null)
        {
            image.DeColor = amount;
        }
    }

    public void PutSpell()
    {
        if(image != null)
        {
            image.sprite = null;
            UnityEngine.Object.Destroy(image.material);
            image.material = null;
        }
    }

    public void CreateSpell(UpgradeRule upgradeRule)
    {
        if (upgradeRule.Type != upgradeType) { return; }
        if (image != null)
        {
            var iconName = SpellService.GetIconName(upgradeRule);
            image.sprite = Brimedor.Village.UI.SlotIcon.Get(iconName);
        }
    }
}
