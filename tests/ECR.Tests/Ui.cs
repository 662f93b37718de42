using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ECR.Tests
{
    /// <summary>
    /// Reaches a screen's designer fields and handlers by name, as its own buttons do.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, All | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Paints the screen and each control on it as the window would (Mono's DrawToBitmap paints one
        /// control alone): a grid that can't draw its rows throws here.
        /// </summary>
        public static void Draw(Control screen)
        {
            using (Bitmap bitmap = new Bitmap(Math.Max(screen.Width, 1), Math.Max(screen.Height, 1)))
                screen.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            foreach (Control control in screen.Controls)
                Draw(control);
        }

        /// <summary>Types text into a cell and leaves it for column 2; false when the grid keeps the user there.</summary>
        public static bool Type(DataGridView grid, int row, int column, string text)
        {
            grid.CancelEdit();
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
            Shared.MessageBoxes.Clear();
            try
            {
                grid.CurrentCell = grid.Rows[row].Cells[2];
            }
            catch (InvalidOperationException)
            {
            }
            Application.DoEvents();     // what the screen queued for after the edit
            return grid.CurrentCell.ColumnIndex == 2;
        }

        public static object Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, All | BindingFlags.DeclaredOnly);
                if (m != null)
                    return m.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }
    }
}
