/*
 * Fills the two seven-element arrays from a binary stream, reading interleaved pairs of an Int32
 * type code and a double.
 */
using System.IO;

namespace TeklaApiDLL
{
  class CsukloRec
  {
    internal void ReadData(BinaryReader br)
    {
      for (int i = 0; i < Merevsegek.Length; i++)
      {
        this.Tipusok[i] = (CsukloTip)br.ReadInt32();
        this.Merevsegek[i] = br.ReadDouble();
      }
    }
    public CsukloTip[] Tipusok = new CsukloTip[7];
    public double[] Merevsegek = new double[7];
  }
}
