/// <summary>
/// Lists three model categories, numbered 0 to 2 in order.
/// </summary>
public enum ModelType
{
    Cloud,
    User,
    Included,
}
