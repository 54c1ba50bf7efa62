// The game's namespace DG, which RandomShopView names in a using and takes nothing from.
namespace DG
{
}
