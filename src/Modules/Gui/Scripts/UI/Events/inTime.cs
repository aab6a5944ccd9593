/// A number of seconds split into days, hours, minutes and seconds.
public class inTime
{
	public int day;
	public int hou;
	public int min;
	public int sec;

	public void SetTime(double time)
	{
		int seconds = time > 0 ? (int)time : 0;
		day = seconds / 86400;
		hou = seconds / 3600 % 24;
		min = seconds / 60 % 60;
		sec = seconds % 60;
	}
}
