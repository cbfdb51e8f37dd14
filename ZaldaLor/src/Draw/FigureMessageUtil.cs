/*
 * Encodes the figure details of a PointItem into a message builder and parses them back from
 * message text. The header holds the figure type, the operation and the pen width as three-digit
 * fields, with the name between operation and pen width. Only the creating operation adds six
 * 8-character matrix fields, written and read through the shared DoubleWrapper. Parsing reads
 * fixed offsets starting at SPECIAL_START and returns false when the text is too short.
 */
using System.Windows.Media;

namespace ZaldaLor.Draw
{
	/// <summary>
	/// 图形构造消息
	/// </summary>
	class FigureMessageUtil
	{
		/// <summary>
		/// Offset where figure fields begin in received text: 27 + 3 + 3 + 22 + 3 gives the
		/// FIGURE_BASE_LEN of 58.
		/// </summary>
		private static readonly int SPECIAL_START = 27;
		private const int STROKE_NAME_LEN = 22;
		private const int MOVE_LEN = 104;
		private const int FIGURE_BASE_LEN = 58;

		/// <summary>
		/// Returns false and appends nothing when the item has no figure, so the caller can tell
		/// whether the figure form was written.
		/// </summary>
		internal static bool OnFigureMessage(DoubleWrapper wraper, System.Text.StringBuilder msg, ZalvaLor.PointItem item)
		{
			ZalvaLor.FigureItem figure = item.FigureInfo;
			if (null == figure)
			{
				return false;
			}
			CreateFigureMessage(msg, figure);
			if (ZalvaLor.FigureItem.FigureOperate.creating == figure.Operate)
			{
				CreateFigureMove(wraper, msg, figure);
			}
			return true;
		}

		private static void CreateFigureMessage(System.Text.StringBuilder msg, ZalvaLor.FigureItem figure)
		{
			msg.Append(EnumUtil.GetEnumStr3(figure.Figure));
			msg.Append(EnumUtil.GetEnumStr3(figure.Operate));
			msg.Append(string.Format("{0:D22}", figure.Name));
			msg.Append(EnumUtil.GetEnumStr3(figure.PenWidth));
		}

		/// <summary>
		/// The element order M11, M12, M21, M22, OffsetX, OffsetY must match AddMatrix, which reads
		/// them back in that order at 8 characters each.
		/// </summary>
		private static void CreateFigureMove(DoubleWrapper wraper, System.Text.StringBuilder msg, ZalvaLor.FigureItem figure)
		{
			System.Windows.Media.Matrix matrix = figure.MoveMatrix;
			Append(wraper, msg, matrix.M11);
			Append(wraper, msg, matrix.M12);
			Append(wraper, msg, matrix.M21);
			Append(wraper, msg, matrix.M22);
			Append(wraper, msg, matrix.OffsetX);
			Append(wraper, msg, matrix.OffsetY);
		}

		private static void Append(DoubleWrapper wraper, System.Text.StringBuilder msg,double val)
		{
			wraper.Init(val);
			wraper.To8String(msg);
		}

		/// <summary>
		/// 图形消息构建pointItem
		/// </summary>
		/// <param name="wraper"></param>
		/// <param name="str"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		internal static bool CreateFigureItem(DoubleWrapper wraper, string str, ZalvaLor.PointItem item)
		{
			// Shorter text is rejected before any FigureItem is attached to the item.
			if (str.Length < FIGURE_BASE_LEN)
			{
				return false;
			}
			ZalvaLor.FigureItem figure = new ZalvaLor.FigureItem();
			item.FigureInfo = figure;
			int start = SPECIAL_START;
			int figureVal = MessageUtil.GetIntBy3Char(str, start);
			start += 3;
			figure.Figure = (ZalvaLor.FigureItem.FigureType)figureVal;

			int optVal = MessageUtil.GetIntBy3Char(str, start);
			start += 3;
			figure.Name = str.Substring(start, STROKE_NAME_LEN);
			start += STROKE_NAME_LEN;
			figure.Operate = (ZalvaLor.FigureItem.FigureOperate)optVal;

			int pWVal = MessageUtil.GetIntBy3Char(str, start);
			start += 3;
			figure.PenWidth = (ZalvaLor.GardeFenInkCanvas.PENWIDTH)pWVal;

			// Only a creating operation carries a matrix; for other operations the item is
			// complete after the header.
			if (ZalvaLor.FigureItem.FigureOperate.creating != figure.Operate)
			{
				return true;
			}
			bool retVal = AddMatrix(wraper, str, figure, start) ;
			if (!retVal)
			{
				return false;
			}
			return true;
		}



		internal static bool AddMatrix(DoubleWrapper wraper, string str, ZalvaLor.FigureItem figure, int begin)
		{
			// The matrix starts where the header ended, and begin advances by 8 after each
			// element.
			if (str.Length < MOVE_LEN)
			{
				return false;
			}
			figure.MoveMatrix.M11 = GetDouble(wraper, str, begin);
			begin += 8;
			figure.MoveMatrix.M12 = GetDouble(wraper, str, begin);
			begin += 8;
			figure.MoveMatrix.M21 = GetDouble(wraper, str, begin);
			begin += 8;

			figure.MoveMatrix.M22 = GetDouble(wraper, str, begin);
			begin += 8;
			figure.MoveMatrix.OffsetX = GetDouble(wraper, str, begin);
			begin += 8;
			figure.MoveMatrix.OffsetY = GetDouble(wraper, str, begin);
			return true;
		}

		/// <summary>
		/// 获取矩阵中得单个double
		/// </summary>
		/// <param name="wraper"></param>
		/// <param name="str"></param>
		/// <param name="begin"></param>
		/// <returns></returns>
		private static double GetDouble(DoubleWrapper wraper, string str,int begin)
		{
			// A field the wrapper cannot read becomes 0.0 instead of failing the whole matrix.
			bool retVal = wraper.Init(str, begin);
			if (!retVal)
			{
				return 0.0;
			}
			return wraper.Value;
		}
	}
}
