/// <summary>
/// A public enumeration with the two values Ababa and abbdm and nothing more.
/// </summary>
public enum Testet {
    Ababa, abbdm
}
