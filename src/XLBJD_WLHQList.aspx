<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_WLHQList" %>
<%-- 物料行情: the goods prices of one quote material (read only): the quote's stored price, else the list price on the
     quote date. Columns 3 and 4 are the prices (the code relabels them by position). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<gt:gtGridView ID="ContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="BJCLID" HeaderText="物料编码" />
    <gt:gtGridView_Column DataField="BJCLMC" HeaderText="物料名称" />
    <gt:gtGridView_Column DataField="BJJLDW" HeaderText="计量单位" />
    <gt:gtGridView_Column DataField="BJDWSJG" HeaderText="无税价格(元/Kg)" />
    <gt:gtGridView_Column DataField="BJDHSJG" HeaderText="含税价格(元/Kg)" />
  </Columns>
</gt:gtGridView>
</asp:Content>
