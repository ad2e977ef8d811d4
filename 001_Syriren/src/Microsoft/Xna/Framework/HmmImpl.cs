namespace Microsoft.Xna.Framework
{
}
