/*
 * Reads fixed binary region records field by field from a BinaryReader. Each LoadFromStream must
 * consume exactly its record's bytes in this order, or every later read in the stream shifts. Most
 * records only store what they read. TartomanyExcRec exposes V, and the length of UregesRegioRec
 * depends on the hole type it reads.
 */
using System.IO;
using Tekla.Structures.Geometry3d;

namespace TeklaApiDLL
{
	internal class TartomanyExcRec
	{
		internal void LoadFromStream(BinaryReader br)
		{
			this.exc = (TartomanyExcentricitas)br.ReadByte();
			this.p = Utils.ReadMatrix(br);
			this.V = Utils.ReadPoint(br);
			this.group = br.ReadInt32();
			this.rDummyByte = br.ReadByte();
			this.rDummy = new int[]
			{
				br.ReadInt32(),
				br.ReadInt32(),
				br.ReadInt32(),
				br.ReadInt32()
			};
			// Only the first coordinate that was read survives, and it moves to Z: a stored (5, 1,
			// 2) becomes (0, 0, 5).
			this.V = new Point(0.0, 0.0, this.V.X);
		}

		public Point V;

		private TartomanyExcentricitas exc;

		private double[,] p;

		private int group;

		private byte rDummyByte;

		private int[] rDummy;
	}

	internal struct TartomanyVastagsagRec
	{
		internal void LoadFromStream(BinaryReader br)
		{
			this.rValtozas = (TartomanyVastagsagValtozas)br.ReadByte();
			this.p = Utils.ReadMatrix(br);
			this.v = Utils.ReadPoint(br);
		}

		private TartomanyVastagsagValtozas rValtozas;

		private double[,] p;

		private Point v;
	}

	internal struct BordaKiosztasRec
	{
		internal void LoadFromStream(BinaryReader Reader)
		{
			// Reads one bool, one byte and four doubles, 34 bytes in all.
			this.rDef = Reader.ReadBoolean();
			this.rExcTip = (BordaExcType)Reader.ReadByte();
			this.rH = Reader.ReadDouble();
			this.rV = Reader.ReadDouble();
			this.rD = Reader.ReadDouble();
			this.rExc = Reader.ReadDouble();
		}

		private bool rDef;

		private BordaExcType rExcTip;

		private double rH;

		private double rV;

		private double rD;

		private double rExc;
	}

	internal struct BordasRegioRec
	{
		internal void LoadFromStream(BinaryReader Reader)
		{
			// X and Y are read back to back, 68 bytes, before the origin's three doubles and a
			// final bool. Calling LoadFromStream on these struct fields updates them in place.
			this.X.LoadFromStream(Reader);
			this.Y.LoadFromStream(Reader);
			this.rOrigo = new Point(Reader.ReadDouble(), Reader.ReadDouble(), Reader.ReadDouble());
			this.rTenylegesBorda = Reader.ReadBoolean();
		}

		private BordaKiosztasRec X;

		private BordaKiosztasRec Y;

		private Point rOrigo;

		private bool rTenylegesBorda;
	}

	internal struct UregesRegioRec
	{
		internal void LoadFromStream(BinaryReader Reader)
		{
			this.rDef = Reader.ReadBoolean();
			this.rOrigo = new Point(Reader.ReadDouble(), Reader.ReadDouble(), Reader.ReadDouble());
			this.rIrany = Reader.ReadInt32();
			this.rD = Reader.ReadDouble();
			// After 38 fixed bytes, utKor reads one diameter (46 bytes in all), utTeglalap reads
			// width then height (54), and any other type reads nothing more, leaving the unread
			// sizes untouched.
			this.rUregTipus = (UregTipus)Reader.ReadByte();
			if (this.rUregTipus != UregTipus.utKor)
			{
				if (this.rUregTipus != UregTipus.utTeglalap)
				{
					return;
				}
				this.rB = Reader.ReadDouble();
				this.rH = Reader.ReadDouble();
				return;
			}
			else
			{
				this.rDiam = Reader.ReadDouble();
				return;
			}
		}

		private bool rDef;

		private Point rOrigo;

		private int rIrany;

		private double rD;

		private UregTipus rUregTipus;

		private double rDiam;

		private double rB;

		private double rH;
	}

	internal struct KompozitBordasRegioRec
	{
		internal void LoadFromStream(BinaryReader Reader)
		{
			this.rDef = Reader.ReadBoolean();
			this.rAnyag = Reader.ReadInt32();
			this.rSzelv = Reader.ReadInt32();
			this.rOrigo = new Point(Reader.ReadDouble(), Reader.ReadDouble(), Reader.ReadDouble());
			this.rIrany = Reader.ReadInt32();
			this.rD = Reader.ReadDouble();
			this.rExcTip = (BordaExcType)Reader.ReadByte();
			this.rExc = Reader.ReadDouble();
			this.rVanExcMerevseg = Reader.ReadBoolean();
			// rExcMerevseg is read whether or not rVanExcMerevseg is set, so this record is always
			// 64 bytes.
			this.rExcMerevseg = Reader.ReadDouble();
			this.rTenylegesBorda = Reader.ReadBoolean();
		}

		private bool rDef;

		private int rAnyag;

		private int rSzelv;

		private Point rOrigo;

		private int rIrany;

		private double rD;

		private BordaExcType rExcTip;

		private double rExc;

		private bool rVanExcMerevseg;

		private double rExcMerevseg;

		private bool rTenylegesBorda;
	}
}
