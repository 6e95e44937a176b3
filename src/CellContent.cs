/*
 * Abstract cell content holding a parent cell and a cursor position; each Render call bumps shared
 * static counters and raises a progress event.
 */
namespace ObreZa
{
	abstract class CellContent
	{
		public CellContent()
		{
		}

		public static int CellContentCount=0;
		public static int CellContentProcessedCount=0;
		public static int StartFrom=0;
		

		protected Cell m_parent=null;
		protected short m_cursorX=0;
		protected int m_cursorY=0;

		public virtual short getCursorX()
		{
			return m_cursorX;
		}

		public virtual int getCursorY()
		{
			return m_cursorY;
		}

		public virtual void setCursorX(short x)
		{
			m_cursorX=x;
		}

		public virtual void setCursorY(int y)
		{
			m_cursorY=y;
		}

		
		public virtual void Render(PageManager pageMgr)
		{
			CellContentProcessedCount ++;
			int progress=(int)((double)CellContentProcessedCount/CellContentCount*100);
			if(StartFrom!=0)
			{
				// Rescales the 0–100 share into the range StartFrom–100; with StartFrom 40 and a
				// 50% share, progress becomes 40+0.5*60=70.
				progress=StartFrom+(int)(progress/100.0*(100-StartFrom));
			}
			ConvProgressEventArgs evt = new ConvProgressEventArgs(progress);
			ConvProgressEvent.OnConvProgressEvent(evt);
			
		}
	}
}
