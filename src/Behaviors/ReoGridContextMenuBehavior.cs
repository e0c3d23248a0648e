/*
 * Adds a cell context menu with undo, cut, copy and paste items to a ReoGrid control. The menu is
 * built once, on the control's first Loaded event. It is tied to the worksheet that is current at
 * that moment. Each item's click checks the matching Can* query again before acting. The menu's
 * Opened handler refreshes every item's enabled state, so the menu reflects the grid's state each
 * time it is shown.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using unvell.ReoGrid;
using unvell.ReoGrid.Actions;

namespace Igra.Behaviors;

public class ReoGridContextMenuBehavior : Behavior<ReoGridControl>
{
    protected override void OnAttached()
    {
        // Setup is deferred to Loaded, because that is when CurrentWorksheet is read.
        AssociatedObject.Loaded += ReoGrid_Loaded;
    }

    private void ReoGrid_Loaded(object sender, RoutedEventArgs e)
    {
        var reoGrid = AssociatedObject;
        // Unsubscribing first means a later Loaded event does not build and assign a second menu.
        reoGrid.Loaded -= ReoGrid_Loaded;

        // Captured once: cut, copy and paste keep acting on this worksheet even if another becomes
        // current later, while undo always goes through the control.
        var worksheet = reoGrid.CurrentWorksheet;

        var contextMenu = new ContextMenu
        {
            FontSize = 12,
        };

        var undoMenuItem = new MenuItem
        {
            Header = "Отменить",
            InputGestureText = "Ctrl+Z",
        };
        undoMenuItem.Click += (_, _) => 
        {
            if (reoGrid.CanUndo())
            {
                reoGrid.Undo();
            }
        };
        contextMenu.Items.Add(undoMenuItem);

        var cutMenuItem = new MenuItem
        {
            Header = "Вырезать",
            InputGestureText = "Ctrl+X",
        };
        cutMenuItem.Click += (_, _) => 
        {
            if (worksheet.CanCut())
            {
                worksheet.Cut();
            }
        };
        contextMenu.Items.Add(cutMenuItem);

        var copyMenuItem = new MenuItem
        {
            Header = "Копировать",
            InputGestureText = "Ctrl+C",
        };
        copyMenuItem.Click += (_, _) => 
        {
            if (worksheet.CanCopy())
            {
                worksheet.Copy();
            }
        };
        contextMenu.Items.Add(copyMenuItem);

        var pasteMenuItem = new MenuItem
        {
            Header = "Вставить",
            InputGestureText = "Ctrl+V",
        };
        pasteMenuItem.Click += (_, _) => 
        {
            if (worksheet.CanPaste())
            {
                worksheet.Paste();
            }
        };
        contextMenu.Items.Add(pasteMenuItem);

        contextMenu.Opened += (_, _) =>
        {
            undoMenuItem.IsEnabled = reoGrid.CanUndo();
            cutMenuItem.IsEnabled = worksheet.CanCut();
            copyMenuItem.IsEnabled = worksheet.CanCopy();
            pasteMenuItem.IsEnabled = worksheet.CanPaste();
        };

        reoGrid.CellsContextMenu = contextMenu;
    }
}
