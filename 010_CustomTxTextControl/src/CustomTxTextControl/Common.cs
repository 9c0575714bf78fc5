/*
 * Declares the enumerations that name editor commands. TxTextControlActions lists top-level file,
 * edit, view, insert, proofing, format and table commands, and the other enums name finer choices
 * such as list formats, editable-region changes, fields, page numbers, shapes, permissions and
 * table operations. No member sets a value, so each value is its position counted from zero.
 * Reordering or inserting members shifts every later value, which matters wherever these values
 * are stored or compared as numbers.
 */
namespace CustomTxTextControl
{
    public enum FormatListActions
    {
        properties,
        increaseLevel,
        decreaseLevel,
        arabicNumbers,
        capitalLetters,
        letters,
        romanNumbers,
        smallRomanNumbers,
        bullets
    }

    /// <summary>
    /// Add is 0 and RemoveEveryone is 5, so the three adds come before the three removes.
    /// </summary>
    public enum InsertEditableRegionActions
    {
        Add,
        AddUser,
        AddEveryone,
        Remove,
        RemoveUser,
        RemoveEveryone
    }

    /// <summary>
    /// The eleven members run from 0 to 10, and the five insertSpecialField_ members hold 1 to 5.
    /// </summary>
    public enum InsertFieldsActions
    {
        insertMergeField,
        insertSpecialField_if,
        insertSpecialField_inclText,
        insertSpecialField_date,
        insertSpecialField_next,
        insertSpecialField_nextif,
        highlightMergeFields,
        showFieldCodes,
        showFieldText,
        settingsField,
        deleteField
    }

    public enum InsertPageNumActions
    {
        insert,
        insertWithTotal,
        delete
    }

    public enum InsertShapeActions
    {
        lines,
        rectangles,
        basic,
        blockArrows,
        equation,
        flowchart,
        starsBanners,
        callouts,
        drawingCanvas
    }

    /// <summary>
    /// readOnly is 0 and allowPrinting is 4.
    /// </summary>
    public enum PermissionsActions
    {
        readOnly,
        allowCopy,
        allowFormatting,
        allowFormattingStyles,
        allowPrinting
    }

    /// <summary>
    /// The seven members run from table at 0 to entireColumn at 6.
    /// </summary>
    public enum TableDeleteActions
    {
        table,
        column,
        rows,
        cells,
        shiftLeft,
        entireRow,
        entireColumn
    }

    public enum TableFormulaActions
    {
        a1Style,
        r1C1Style,
        editFormula,
        automaticCalculation
    }

    public enum TableInsertActions
    {
        table,
        columnToTheLeft,
        columnToTheRight,
        rowAbove,
        rowBelow
    }

    public enum TableSelectActions
    {
        table,
        row,
        column,
        cell
    }
    
    public enum TableSplitActions
    {
        above,
        below
    }
    
    /// <summary>
    /// With 81 members, values run from newFile at 0 to tablePaste at 80.
    /// </summary>
    public enum TxTextControlActions
    {
        newFile,
        openFile,
        saveFile,
        saveAs,
        exportFile,
        pageSetup,
        print,
        userManagement,
        userAccess,
        undo,
        redo,
        cut,
        copy,
        paste,
        selectAll,
        find,
        replace,
        hyperlink,
        bookmark,
        deleteBookmarks,
        permissions,
        protectDocument,
        pageLayout,
        draft,
        headersAndFooters,
        toolbar,
        buttonBar,
        statusBar,
        horizontalRuler,
        verticalRuler,
        textFrameMarkerLines,
        drawingMarkerLines,
        bookmarkMarkers,
        zoom,
        insertFile,
        insertImage,
        insertShapes,
        insertTextFrame,
        insertPageNum,
        insertFields,
        insertSymbol,
        insertHyperlink,
        insertBookmark,
        insertBreak,
        insertEditableRegion,
        enableSpellChecking,
        enableHyphenation,
        thesaurus,
        spelling,
        loadDictionary,
        loadThesaurusFile,
        manageSpellingAndHyphenation,
        formatCharacter,
        formatParagraph,
        formatList,
        formatStyles,
        formatMarginsAndPaper,
        formatHeadersAndFooters,
        formatColumns,
        formatPageBorders,
        formatTabs,
        formatImage,
        formatTextFrame,
        formatShape,
        tableInsert,
        tableDelete,
        tableSelect,
        tableMergeCells,
        tableSplitCells,
        tableSplit,
        tableFormulas,
        tableGridLines,
        tableProperties,
        changeTableProperties,
        linkPermission,
        pagePermission,
        fileClose,
        fileCloseAll,
        setShowParagraphMarks,
        setShowHiddenText,
        tablePaste
    }

}
