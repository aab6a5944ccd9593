public enum AirContractCategory
{
    None = 0,
    Crystal,
    Admin,
    Details
}
