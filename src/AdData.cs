/*
 * Serializable ad record; its public fields hold one ad's values.
 */
using System;

[Serializable]
public class AdData
{
	public int id;
	public string url;
	public string banner;
	public string yayinDurum;
    public string icon;
    public string oyunadi;
    public string yazi;
}
