<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for xGen.xsl: turns cDoc XML into the xanx XML that hGen reads, one <xanx> per type
     and member. Its id, namespace, class and file attributes name the reference page, and its
     <syntax> element holds what is compared with the page: an element named by the item's kind,
     with the item's attributes and its <m>, <inherits> and <implements> children. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:template match="/cDoc">
    <xanxs>
      <xsl:apply-templates select="type | type/member"/>
    </xanxs>
  </xsl:template>

  <xsl:template match="type">
    <xanx id="{@id}" namespace="{@namespace}" file="{@name}">
      <xsl:call-template name="syntax"/>
    </xanx>
  </xsl:template>

  <!-- A method's or constructor's file carries its argument types, "()" when it takes none. -->
  <xsl:template match="member">
    <xanx id="{@id}" namespace="{../@namespace}" class="{../@name}">
      <xsl:attribute name="file">
        <xsl:value-of select="../@name"/>
        <xsl:choose>
          <xsl:when test="@kind = 'constructor'">.#ctor</xsl:when>
          <xsl:otherwise>.<xsl:value-of select="@name"/></xsl:otherwise>
        </xsl:choose>
        <xsl:if test="@kind = 'constructor' or @kind = 'func'">
          <xsl:text>(</xsl:text>
          <xsl:for-each select="m">
            <xsl:if test="position() > 1">,</xsl:if>
            <xsl:value-of select="@type"/>
          </xsl:for-each>
          <xsl:text>)</xsl:text>
        </xsl:if>
      </xsl:attribute>
      <xsl:copy-of select="@overload[. = 'true']"/>
      <xsl:call-template name="syntax"/>
    </xanx>
  </xsl:template>

  <xsl:template name="syntax">
    <syntax namespace="{ancestor-or-self::type/@namespace}" assembly="{/cDoc/@assembly}">
      <xsl:element name="{@kind}">
        <xsl:copy-of select="@*[name() != 'id' and name() != 'kind' and name() != 'namespace'] | *[not(self::member)]"/>
      </xsl:element>
    </syntax>
  </xsl:template>
</xsl:stylesheet>
