<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_BJLRList" %>
<%-- 线缆销售报价单价差: each line of the quote (BJDID, or the lines in XHList) with its list price, price, material costs
     and difference rates, grouped by the summary mode with subtotals and a grand total; the totals and the quote's stored
     rates above the grid. moduleGV_RowDataBound works by cell position: the group label is cell 3, the per-unit prices
     cleared on subtotal rows are cells 12, 14, 16, 19 and 25, the amount share is cell 21; the columns keep that order. --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<table>
  <tr>
    <td><gt:gtLabel ID="lblZJE" runat="server" Text="报价总金额：" /></td><td><gt:gtNumTextBox ID="txtZJE" runat="server" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblCPJJZJE" runat="server" Text="表价总金额：" /></td><td><gt:gtNumTextBox ID="txtCPJJZJE" runat="server" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblCLCBZJE" runat="server" Text="料价总金额：" /></td><td><gt:gtNumTextBox ID="txtCLCBZJE" runat="server" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblBJDHQCLCBZJE" runat="server" Text="行情料价总金额：" /></td><td><gt:gtNumTextBox ID="txtBJDHQCLCBZJE" runat="server" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblZDXJZJE" runat="server" Text="最低限价总金额：" /></td><td><gt:gtNumTextBox ID="txtZDXJZJE" runat="server" ReadOnly="true" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="lblLRL" runat="server" Text="表价价差率：" /></td><td><gt:gtNumTextBox ID="txtLRL" runat="server" ReadOnly="true" /><gt:gtLabel ID="lblLRLP" runat="server" Text="%" /></td>
    <td><gt:gtLabel ID="lblCLCBLRL" runat="server" Text="料价价差率：" /></td><td><gt:gtNumTextBox ID="txtCLCBLRL" runat="server" ReadOnly="true" /><gt:gtLabel ID="lblCLCBLRLLP" runat="server" Text="%" /></td>
    <td><gt:gtLabel ID="lblZDXJLRL" runat="server" Text="最低限价价差率：" /></td><td><gt:gtNumTextBox ID="txtZDXJLRL" runat="server" ReadOnly="true" /><gt:gtLabel ID="lblZDXJLRLP" runat="server" Text="%" /></td>
    <td><gt:gtLabel ID="lblBJLJJCL" runat="server" Text="表价料价价差率：" /></td><td><gt:gtNumTextBox ID="txtBJLJJCL" runat="server" ReadOnly="true" /><gt:gtLabel ID="lblBJLJ" runat="server" Text="%" /></td>
  </tr>
</table>
<gt:gtGridView ID="grdGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" Width="100%">
<Columns>
<gt:gtGridView_Column DataField="XLXSBJDMX_BJDID" HeaderText="报价单号" />
<gt:gtGridView_Column DataField="XLXSBJDMX_XH" HeaderText="序号" />
<gt:gtGridView_Column DataField="OLD_XLXSBJDMX_XH" HeaderText="原序号" />
<gt:gtGridView_Column DataField="HZFS" HeaderText="产品目录" />
<gt:gtGridView_Column DataField="XLXSBJDMX_XLXHID" HeaderText="型号" />
<gt:gtGridView_Column DataField="XLXSBJDMX_XLGGID" HeaderText="规格" />
<gt:gtGridView_Column DataField="XLXSBJDMX_XLBZID" HeaderText="标准" />
<gt:gtGridView_Column DataField="XLXSBJDMX_DYDJID" HeaderText="电压等级" />
<gt:gtGridView_Column DataField="XLXSBJDMX_XLYSID" HeaderText="颜色" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JLDW" HeaderText="计量单位" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJSL" HeaderText="数量" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJ" HeaderText="表价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="CPJJJE" HeaderText="表价金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_CPBJ" HeaderText="报价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJJE" HeaderText="报价金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_CLCB" HeaderText="料价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="CLCBJE" HeaderText="料价金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_CLCBJCL" HeaderText="料价价差率(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJDHQCLCB" HeaderText="行情料价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="BJDHQCLCBJE" HeaderText="行情料价金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="BJJEZB" HeaderText="报价金额占比" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="BJLJJCL" HeaderText="表价料价价差率(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJJCL" HeaderText="表价价差率(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJJCE" HeaderText="表价价差额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_ZDXJ" HeaderText="最低限价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_ZDXJZJE" HeaderText="最低限价金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_ZDXJJCL" HeaderText="最低限价价差率(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJLY" HeaderText="报价来源" />
</Columns>
</gt:gtGridView>
</asp:Content>
