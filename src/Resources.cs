namespace TravelMate.Resources
{
}
