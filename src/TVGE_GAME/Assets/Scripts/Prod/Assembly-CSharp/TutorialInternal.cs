namespace TutorialInternal
{
}
