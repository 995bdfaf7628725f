/*
 * Sets the colour and cargo of a wagon and of every wagon chained after it through
 * NextWagonAnimator. SetType turns invalid or mixed resource flags into Empty, starts the load
 * animation on the whole chain when the Load flag is present, and strips the helper flags. The
 * remaining type then picks a tint and the name of a cargo child object.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class WagonAnimator : MonoBehaviour
{
    /// <summary>
    /// The base resources counted when checking whether a type mixes several of them.
    /// </summary>
    static Interactable.ResourseType[] AllFlags = new[]
    {
        Interactable.ResourseType.Food,
        Interactable.ResourseType.Wood,
        Interactable.ResourseType.Iron,
        Interactable.ResourseType.Money,
        Interactable.ResourseType.People,
        Interactable.ResourseType.Cow,
        Interactable.ResourseType.Mail,
    }; 

    [SerializeField]
    private WagonAnimator NextWagonAnimator;

    public void SetType(Interactable.ResourseType type)
    {
        var customResource = Interactable.ResourseType.Takeable | Interactable.ResourseType.Interactable;
        
        // A type becomes Empty if its value is at least twice Danger's, if it has both Takeable
        // and Interactable set, or if it has more than one listed base resource.
        if ((int)type / (int)Interactable.ResourseType.Danger > 1 || type.HasFlag(customResource) || GetFlagCount(type) > 1)
        {
            type = Interactable.ResourseType.Empty;
        }
        
        if (type.HasFlag(Interactable.ResourseType.Load))
        {
            LoadUnLoad();
        }
        
        // The helper flags are removed so that only the bare resource reaches the switches below.
        type &= ~(customResource | Interactable.ResourseType.Load);
            
        SetColor(ColorBy(type));
        SetCargo(CargoBy(type));
    }

    private void SetCargo(string name)
    {
        // Applies to the rest of the chain first, then to this wagon.
        NextWagonAnimator?.SetCargo(name);
        
        var cargoHolder = GetComponentInChildren<PropertyBlockHolder>()?.transform.GetChild(0);
        if (!cargoHolder) return;
        var cargo = cargoHolder.Find(name);
        if (!cargo) return;
        
        // Keeps the matching cargo and destroys every other sibling, so a later call with a
        // different name finds nothing and leaves the wagon unchanged.
        cargo.SetAsFirstSibling();

        for (int i = cargoHolder.childCount - 1; i > 0; i--)
        {
            Destroy(cargoHolder.GetChild(i).gameObject);
        }
    }

    public void SetNextWagon(WagonAnimator wagonAnimator)
    {
        NextWagonAnimator = wagonAnimator;
    }
    
    private void SetColor(Color color)
    {
        NextWagonAnimator?.SetColor(color);
        
        PropertyBlockHolder holder = GetComponentInChildren<PropertyBlockHolder>();
        if (holder)
        {
            holder.TintColor = color;
            return;
        }
    }

    private int GetFlagCount(Interactable.ResourseType type)
    {
        int count = 0;
        foreach (var resourceType in AllFlags)
        {
            if (type.HasFlag(resourceType))
            {
                count++;
            }
        }
        return count;
    }

    private Color ColorBy(Interactable.ResourseType type)
    {
        switch (type)
        {
        case Interactable.ResourseType.Food:    return new Color(0.888f, 0.343f, 0.000f, 1.0f);
        case Interactable.ResourseType.Wood:    return new Color(0.008f, 0.349f, 0.000f, 1.0f);
        case Interactable.ResourseType.Iron:    return new Color(0.000f, 0.456f, 0.500f, 1.0f); 
        case Interactable.ResourseType.Money:   return new Color(0.271f, 0.396f, 0.000f, 1.0f); 
        case Interactable.ResourseType.Mail:    return new Color(0.000f, 0.326f, 0.623f, 1.0f); 
        case Interactable.ResourseType.Coal:    return new Color(0.2431373f, 0.2156863f, 0.5058824f, 1.0f);
        case Interactable.ResourseType.Limestone: return new Color(0.8039216f, 0.682353f, 0.4862745f, 1.0f); 
        case Interactable.ResourseType.Blub:     return new Color(0.5686275f, 0.1607843f, 0.03529412f, 1.0f); 
        // Covers Empty and any type without its own colour.
        default:                                return new Color(0.575f, 0.008f, 0.008f, 1.0f);
        }
    }
    
    private string CargoBy(Interactable.ResourseType type)
    {
        switch (type)
        {
        case Interactable.ResourseType.Money:           
        case Interactable.ResourseType.Mail:
        case Interactable.ResourseType.Coal:
        case Interactable.ResourseType.Limestone:
        case Interactable.ResourseType.Blub:
            // These resources have no dedicated cargo model and use the child named Empty; the
            // others use their enum name, such as "Wood".
            type = Interactable.ResourseType.Empty;
            break;
        }
        return type.ToString();
    }

    public void LoadUnLoad()
    {
        NextWagonAnimator?.LoadUnLoad();
        
        // Fires the Next trigger on the first Animator found in this wagon.
        GetComponentInChildren<Animator>()?.SetTrigger("Next");
    }
}
