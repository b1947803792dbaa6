// Stand-in for the maker's toolkit (global TextWrapper): a label over whichever text component the UI uses.
using UnityEngine;

public class TextWrapper : MonoBehaviour
{
    [SerializeField] private string value;

    public string text
    {
        get { return value; }
        set { this.value = value; }
    }
}
