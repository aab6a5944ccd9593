namespace UIEnums
{
}
