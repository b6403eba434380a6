<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleCard.master" Inherits="BraraRia.SalesQuote.XLBJD_WBBJDXDRInfo" %>
<%-- 复制内容导入: the user pastes a grid copied from a spreadsheet; on 确定 the pasted rows go to txttabledata as a
     JSON array (element 0 names the columns, each later element is one row keyed by those names, the first
     property of each being the 序号 column) and btnQD_Click stores them as external bid sheets. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="LayoutTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="ConfirmButton" runat="server" Text="确定" OnClick="btnQD_Click" OnClientClick="return wbbjdToJson();" />
      <gt:gtToolButton ID="CancelButton" runat="server" Text="取消" OnClick="btnQX_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<asp:HiddenField ID="txttabledata" runat="server" />
<asp:HiddenField ID="txtCols" runat="server" />
<asp:HiddenField ID="txtTitle" runat="server" />
<table id="myTable" runat="server" border="1" cellspacing="0">
  <tr><th align="left"><%: string.Join(" | ", txtTitle.Value.Split(','), 1, int.Parse(txtCols.Value) - 1) %></th></tr>
  <tr><td><textarea id="wbbjdPaste" rows="20" cols="120" placeholder="在此粘贴表格内容（每行一条，列以制表符分隔）"></textarea></td></tr>
</table>
<script type="text/javascript">
function wbbjdToJson() {
    var cols = parseInt(document.getElementById('<%= txtCols.ClientID %>').value, 10) || 1;
    var titles = document.getElementById('<%= txtTitle.ClientID %>').value.split(',');
    var head = { c0: titles[0] || '序号' }, names = [];
    for (var j = 1; j < cols; j++) { names.push('C' + j); head['c' + j] = 'C' + j; }
    var rows = [head];
    var lines = document.getElementById('wbbjdPaste').value.replace(/\r/g, '').split('\n');
    for (var i = 0; i < lines.length; i++) {
        if (lines[i] === '' && i === lines.length - 1) break;
        var cells = lines[i].split('\t'), row = { c0: String(i + 1) };
        for (var k = 0; k < names.length; k++) row[names[k]] = k < cells.length ? cells[k] : '';
        rows.push(row);
    }
    document.getElementById('<%= txttabledata.ClientID %>').value = JSON.stringify(rows);
    return true;
}
</script>
</asp:Content>
