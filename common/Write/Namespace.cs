namespace Mellero.Common.Write
{
    // MapCharacterCollisionBuilder がこの名前空間を using している
    internal static class NamespaceHolder
    {
    }
}
