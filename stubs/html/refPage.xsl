<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for the transform that renders reference pages as HTML: each page's syntax
     element, its attributes and its listed children, as plain HTML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html"/>

  <xsl:template match="/">
    <xsl:variable name="item" select="//syntax/*[1]"/>
    <html>
      <head><title><xsl:value-of select="$item/@name"/></title></head>
      <body>
        <h1><xsl:value-of select="concat($item/@name, ' ', name($item))"/></h1>
        <p>Namespace: <xsl:value-of select="//syntax/@namespace"/>
          <br/>Assembly: <xsl:value-of select="//syntax/@assembly"/></p>
        <xsl:apply-templates select="$item"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="*">
    <dl>
      <dt><xsl:value-of select="concat(name(), ' ', @name)"/></dt>
      <xsl:for-each select="@*[name() != 'name']">
        <dd><xsl:value-of select="concat(name(), ' = ', .)"/></dd>
      </xsl:for-each>
      <xsl:if test="*">
        <dd><xsl:apply-templates select="*"/></dd>
      </xsl:if>
    </dl>
  </xsl:template>
</xsl:stylesheet>
