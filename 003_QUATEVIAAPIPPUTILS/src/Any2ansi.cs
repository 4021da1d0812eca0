using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.UTILS
{
/// <summary>
/// Summary description for Any2ansi.
/// </summary>
	public class Any2ansi
	{
		public Any2ansi()
		{
		}

		/// <summary>
		/// Returns 0 on success, 1 if the input cannot be opened, 2 if the output cannot be created
		/// or a read or write fails outside the log block, 3 if the log cannot be created or the
		/// copy loop fails. Lines whose length is within iLgMin..iLgMax inclusive go to sFicSor,
		/// and out-of-range lines go to the log; with bIgnoreVide, out-of-range empty lines are only counted in lNbIgnore.
		/// </summary>
		public int any2ansi(string sFicEnt, string sFicSor, string sFicLog, bool bIgnoreVide,int iLgMin,int iLgMax,
		ref long lNbLu, ref long lNbIgnore, ref long lNbErr)
		{
			lNbLu = 0;
			lNbIgnore = 0;
			lNbErr = 0;
			StreamReader sr;
			StreamWriter sw;
			StreamWriter swlog = null;
			string sEnr;
			try
			{
				sr = new StreamReader(sFicEnt,Encoding.Default);
				try
				{
					try
					{
						sw = new StreamWriter(sFicSor,false,Encoding.Default);
						try
						{
							try
							{
								swlog = new StreamWriter(sFicLog,false,Encoding.Default);
								while ((sEnr = sr.ReadLine()) != null)
								{
									lNbLu ++;
									if (iLgMin <= sEnr.Length && sEnr.Length <= iLgMax)
									{
										sw.WriteLine(sEnr);
									}
									else if (bIgnoreVide && sEnr.Length == 0)
									{
										lNbIgnore ++;
									}
									else
									{
										lNbErr++;
										swlog.WriteLine(sEnr);
									}
								}
								swlog.Close();
							}
							catch
							{
								if (swlog != null) swlog.Close();
								return 3;
							}
						}
						finally
						{
							sw.Close();
						}
					}
					catch
					{
						return 2;
					}
				}
				finally
				{
					sr.Close();
				}
			}
			catch
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Copies the file line by line in the system ANSI encoding. Returns 0, or 1 when the input
		/// cannot be opened, or 2 when the output cannot be written.
		/// </summary>
		public int any2ansi(string sFicEnt, string sFicSor)
		{
			try
			{
				StreamReader sr = new StreamReader(sFicEnt,Encoding.Default);
				try
				{
					StreamWriter sw = null;
					try
					{
						sw = new StreamWriter(sFicSor,false,Encoding.Default);
						string sEnr;
						while ((sEnr = sr.ReadLine()) != null)
						{
							sw.WriteLine(sEnr);
						}
						sw.Close();
					}
					catch
					{
						if (sw != null) sw.Close();
						return 2;
					}
				}
				finally
				{
					sr.Close();
				}
			}
			catch
			{
				return 1;
			}
			return 0;
		}
	}
}
