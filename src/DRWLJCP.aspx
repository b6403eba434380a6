<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleCard.master" Inherits="BraraRia.SalesQuote.CableQuoteImportPage" %>
<%-- 导入无料价产品: an Excel sheet (as exported by the quote card's no-material-price export) whose 13 headings are
     显示顺序, 序号, 型号, 规格, 标准, 电压等级, 计量单位, 颜色, 报价产品, 报价数量, 料价, 表价, 备注; 确定 (btnQD_Click)
     writes each row's 料价/表价 into the quote line with that 序号. Class in CableQuoteImportPage.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="ImportTable" runat="server">
  <asp:TableRow>
    <asp:TableCell ColumnSpan="2">
      <gt:gtToolButton ID="ImportButton" runat="server" Text="确定" OnClick="btnQD_Click" />
      <gt:gtToolButton ID="CancelButton" runat="server" Text="取消" OnClick="btnQX_Click" />
    </asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="FileLabel" runat="server" Text="导入文件" /></asp:TableCell>
    <asp:TableCell><gt:gtAsyncFileUpload ID="fupdPost" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ColumnSpan="2"><asp:Label ID="lblTitle" runat="server" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
<asp:HiddenField ID="txtBJDID" runat="server" />
</asp:Content>
