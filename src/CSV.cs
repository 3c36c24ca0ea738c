/*
 * Parses delimited text into rows of string fields and then acts as a read cursor over them.
 * setData replaces all rows, while addData and insertData add rows. The static parser overloads
 * feed one line at a time to a reused instance; parserFast loads everything first and then walks
 * the lines. The cursor is a line position plus a field position: getters read the field under it,
 * and the pop methods read it and then advance. Empty fields, missing fields and unparsable text
 * fall back to the caller's default.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

public class CSV {
	private List<string[]> m_params_list;
	private int m_line_pos = 0;
	private int m_param_pos = 0;
	
	public int line_pos{ get {return m_line_pos; } }
	public int param_pos{ get {return m_param_pos; } }
	
	//csvデータの解析 TextAssetからのロード
	public static void parser(TextAsset textAsset, Action<CSV> onCallback, char separator = ','){
		parser(textAsset.text, onCallback, separator);
	}
	
	//csvデータの解析 stringデータからのロード
	public static void parser(string data, Action<CSV> onCallback, char separator = ','){
		string[] lines = data.Split('\n');
		parser(lines, onCallback, separator);
	}
	//csvデータの解析 stringのリストからのロード
	public static void parser(string[] lines, Action<CSV> onCallback, char separator = ','){
		
		// One instance is reused for every line: clear drops the previous row and addData builds a
		// new one-row list. Inside the callback the CSV therefore holds only the current line, at
		// position 0, and callers must read what they need before returning. addData rejects only
		// null, so the callback also fires for blank lines, such as the empty entry left after a
		// trailing newline.
		CSV csv = new CSV();
		for(int line = 0; line < lines.Length; line ++){
			// Trimming '\r' keeps CRLF input such as "a,b\r\n" from leaving a stray '\r' on the
			// last field.
			lines[line] = lines[line].TrimEnd( '\r' );
			csv.clear();
			bool valid = csv.addData( lines[line], separator);
			if( valid ){
				onCallback( csv );
			}
		}
	}
	
	public static void parserFast( string data, Action<CSV> onCallback, char separator = ','){
		// Every line is stored before the first callback, so the callback can see the whole table
		// and line_pos is the current row index.
		CSV csv = new CSV();
		bool valid = csv.setData( data, separator );
		if( valid ){
			// The loop itself advances with nextLine. A callback that also calls nextLine makes
			// the next row be skipped.
			while( !csv.isLineEnd() ){
				onCallback( csv );
				csv.nextLine();
			}
		}
	}
	
	//CSVデータの設定　TextAssetからの設定
	public bool setData(TextAsset textAsset, char separator = ','){
		return setData(textAsset.text, separator);
	}
	
	//CSVデータの設定　stringからの設定
	public bool setData(string data, char separator = ','){
		// Null input returns false and leaves any existing rows and cursor untouched.
		if( data == null ){
			return false;
		}
		if( !isValid() ){
			m_params_list = new List<string[]>();
		}
		
		string[] lines = data.Split('\n');
		// Existing rows are discarded, so setData replaces rather than appends, and resetPos puts
		// the cursor back on the first field of the first line.
		m_params_list.Clear();
		for( int line = 0; line < lines.Length; line ++){
			lines[line] = lines[line].TrimEnd( '\r' );
			m_params_list.Add( splitString( lines[line], separator, '\"' ) );
		}
		resetPos();
		return true;
	}

	/// <summary>
	/// Each quote character toggles the in-quotes flag, and separators seen while it is set do not
	/// split. The quotes themselves stay in the field, so a,"b,c",d gives a, "b,c" and d. Adjacent
	/// separators give an empty field ("a,,b" gives a, empty, b). Text after the last separator is
	/// always added, so an empty string yields one empty field and no line yields zero fields.
	/// </summary>
	public string[] splitString(string str, char separator, char close){
		List<string> tempList = new List<string>();
		bool flag = false;          // カギ括弧内かどうかのフラグ
		int head = 0;               // 行頭のポインタ
		for (int index = 0; index < str.Length; index++){
			char c = str[index];
			if (c == close)  flag ^= true;  // xor演算でフラグを反転
			if (flag == false && c == separator){  // ','かつflag=false
				tempList.Add((index == head)? string.Empty: str.Substring(head, index - head));
				head = index + 1;  // ポインタを','の次の文字に
			}
		}

		// 最後の1項目が残る
		tempList.Add(str.Substring(head));
		return tempList.ToArray();
	}

	//CSVデータの追加
	public bool addData( string data, char separator = ',', int indent_count = 0 ){
		// Appending means inserting at the current row count, or at 0 when no list exists yet.
		return insertData( isValid() ? m_params_list.Count : 0, data, separator, indent_count );
	}
	
	//CSVデータの挿入
	public bool insertData( int line_pos, string data, char separator = ',', int indent_count = 0 ){

		if( data == null ){
			return false;
		}

		if( !isValid() ){
			m_params_list = new List<string[]>();
		}
		
		string[] lines = data.Split('\n');
		for( int line = 0; line < lines.Length; line ++){
			lines[line] = lines[line].TrimEnd( '\r' );
			List<string> add_params = new List<string>( splitString( lines[line], separator, '\"' ) );
			// indent_count empty fields are prepended to every row, shifting its fields right. The
			// lines of multi-line data go into consecutive slots from line_pos, so they keep their
			// order. The cursor is not adjusted, so inserting before the current line changes
			// which row it points at.
			for( int i = 0; i < indent_count; i ++ ){
				add_params.Insert( 0, string.Empty );
			}
			m_params_list.Insert( line_pos + line, add_params.ToArray() );
		}
		
		return true;
	}
	
	//CSVより行を削除する
	public void deleteLine( int line_pos ){
		if( !isValid() ){
			return;
		}	
		
		// The cursor is not adjusted after removal.
		m_params_list.RemoveAt( line_pos );		
	}
	
	//CSVデータが読み込みされているか
	public bool isValid(){
		if( m_params_list == null ){
			return false;
		}
		
		return true;
	}

	//CSVデータのクリア データ自体を指定する必要あり
	public void clear(){
		// Setting the list to null rather than emptying it makes isValid false, so every getter
		// returns its default until new data is set.
		m_params_list = null;
		resetPos();
	}
	
	//読み込み位置をリセットする　先頭に戻る
	public void resetPos(){
		m_line_pos = 0;
		resetParamPos();
	}
	
	public void resetParamPos(){
		m_param_pos = 0;
	}
	
	public void skip( int num ){
		// Going through setParamPos means skip stops on the last field rather than past the end:
		// skip(10) on a 4-field row lands on index 3, not at isParamEnd.
		setParamPos( param_pos + num );
	}

	//現在の読み込み位置を指定する
	public void setPos(int _line_pos, int _param_pos){
		// The line is clamped into 0..count-1. With no rows that bound is -1, so the second check
		// lifts it back to 0.
		m_line_pos = _line_pos;
		if( m_line_pos >= getLineCount() ){
			m_line_pos = getLineCount() - 1;
		}
		
		if( m_line_pos < 0 ){
			m_line_pos = 0;
		}
		
		// The field is clamped against the newly chosen line's length, because rows can differ in
		// width: with 3 fields, setPos(0, 5) leaves param_pos at 2.
		setParamPos( _param_pos );
	}
	
	public void setParamPos( int _param_pos ){
		m_param_pos = _param_pos;
		if( m_param_pos >= getParamCount() ){
			m_param_pos = getParamCount() - 1;
		}
		
		if( m_param_pos < 0 ){
			m_param_pos = 0;
		}
	}
		
	//すでに保存しているデータを指定して値を取得する
	public string getParam ( int _line_pos, int _param_pos ){
		if( !isValid() ){
			return string.Empty;
		}			
		// Positions are used unchecked here, so they must lie inside the table, or the array and
		// list indexers throw.
		return m_params_list[_line_pos][_param_pos];
	}
	
	public string getParam( int _param_pos ){
		return getParam( line_pos, _param_pos );
	}
	
	public string getParam(){
		return getParam( line_pos, param_pos );
	}
	
	//読み込み位置をひとつ次に進める
	public void nextParam(){
		// nextParam can reach paramCount, one past the last field, which is exactly where
		// isParamEnd turns true and getters start returning defaults.
		if( isParamEnd() ){
			return;
		}
		m_param_pos ++;
	}
	
	//次の行に飛ぶ
	public void nextLine(){
		// nextLine can reach getLineCount, the state isLineEnd reports and parserFast's loop stops
		// on.
		if( isLineEnd() ){
			return;
		}		
		m_line_pos ++;
		m_param_pos = 0;
	}
	
	//行数　つまり2次配列の配列数を取得	
	public int getLineCount(){
		if( !isValid() ){
			return 0;
		}	
		return m_params_list.Count;
	}
	
	//列数　つまり2次配列の最大要素数を取得	
	public int getParamCount(){
		if( !isValid() ){
			return 0;
		}	
		
		if( getLineCount() <= 0 ){
			return 0;
		}
		
		// Counts come from the current row only. Once nextLine has moved past the last row, the
		// count is 0, so every field reads as ended.
		if( line_pos >= getLineCount() ){
			return 0;
		}		
		
		return m_params_list[ line_pos ].Length;
	}	
	
	//要素が空欄であるかを返す
	public bool isParamEmpty(){
		if( !isValid() ){
			return true;
		}	
		
		//行数が足りない
		if( isParamEnd() ){
			return true;
		}
		
		// Empty fields such as the middle of "a,,b" count as empty, so typed getters return the
		// default rather than failing to parse.
		if( string.IsNullOrEmpty( m_params_list[ line_pos ][ param_pos ] ) ){
			return true;
		}
		
		return false;
	}
	
	//要素の最終値に達しているか判定　true = 要素の最終値
	public bool isParamEnd(){
		if( !isValid() ){
			return true;
		}	
		
		if( param_pos < getParamCount() ){
			return false;
		}
		
		return true;
	}
	
	//行の最終値に達しているかどうかの判定 true = 行の最終値
	public bool isLineEnd(){
		if( !isValid() ){
			return true;
		}	
		
		if( line_pos < getLineCount() ){
			return false;
		}
		
		return true;
	}
	
	//文字列を取得する
	public string getString( string def = "" ){
		if( isParamEmpty() ){
			return def;
		}		
		return getParam();
	}

	//整数の値を取得
	public int getInt( int def = 0 ){
		if( isParamEmpty() ){
			return def;
		}
		
		// int.TryParse is given no style or culture, so values like "12.5" or "1,000" fail and
		// return def.
		return parseInt( getParam(), def );
	}

	//符号なし整数の値を取得
	public uint getUInt( uint def = 0 ){
		if( isParamEmpty() ){
			return def;
		}
		
		return parseUInt( getParam(), def );
	}
	
	//実数の値を取得
	public float getFloat( float def = 0f ){
		if( isParamEmpty() ){
			return def;
		}
		
		return parseFloat( getParam(), def );
	}	
	
	//////////////////////////////////////////////////

	public int parseFloat( out float o, string s, float def = 0f ){
		// The Float style with thousands separators and the invariant culture means "1,234.5"
		// reads as 1234.5 whatever the device locale. The return is 0 on success and -1 on
		// failure, with o set to def.
		if ( float.TryParse( s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out o ) == true ){
			return 0;
		}
		o = def;
		return -1;
	}

	//数値解析 存在時の値を返す
	public float parseFloat( string s, float def = 0 ){
		float o;
		parseFloat( out o, s, def );
		return o;
	}

	//整数解析 存在時の値を返す
	public int parseInt( string s, int def = 0 ){
		int o;
		parseInt( out o, s, def );
		return o;
	}
	
	//符号なし整数解析 存在時の値を返す
	public uint parseUInt( string s, uint def = 0 ){
		uint o;
		parseUInt( out o, s, def );
		return o;
	}

	//符号なし整数解析 存在時の値を返す
	public int parseUInt( out uint o, string s, uint def = 0 ){
		if ( uint.TryParse( s, out o ) == true ){
			return 0;
		}
		o = def;
		return -1;
	}
	
	//整数解析
	public int parseInt( out int o, string s, int def = 0 ){
		if ( int.TryParse( s, out o ) == true ){
			return 0;
		}
		o = def;
		return -1;
	}

	//文字列を取得してから読み込み位置を次に飛ばす
	public string popString( string def = "" ){
		string ret = getString( def );
		nextParam();
		return ret;
	}

	//整数の値を取得してから読み込み位置を次に飛ばす
	public int popInt( int def = 0 ){
		int ret = getInt( def );
		nextParam();
		return ret;
	}

	//符号なし整数の値を取得してから読み込み位置を次に飛ばす
	public uint popUInt( uint def = 0 ){
		uint ret = getUInt( def );
		nextParam();
		return ret;
	}

	//実数の値を取得してから読み込み位置を次に飛ばす
	public float popFloat( float def = 0f ){
		float ret = getFloat( def );
		nextParam();
		return ret;
	}

	//手動でbool値を取得する
	public bool popBool( bool def = true ){
		// The field is read as an integer, with the default mapped to 1 or 0. Any nonzero number
		// gives true: "2" is true and "0" is false, while empty or non-numeric text such as "yes"
		// gives def.
		bool ret = (getInt( def == true ? 1 : 0 ) == 0) ? false : true;
		nextParam();
		return ret;
	}
	
	//色データを取得する
	public Color popColor( )
	{
		// Four fields in 0..255 are each divided by 255 and clamped, so 255,128,0,255 gives (1,
		// about 0.502, 0, 1). Four fields are consumed even if some are missing, and a missing
		// alpha reads as 0, which is fully transparent.
		float r = Mathf.Clamp( popFloat() / 255, 0, 1 );
		float g = Mathf.Clamp( popFloat() / 255, 0, 1 );
		float b = Mathf.Clamp( popFloat() / 255, 0, 1 );
		float a = Mathf.Clamp( popFloat() / 255, 0, 1 );
		
		return new Color( r, g, b, a );
	}

	//色データを取得する　アルファ値は1に固定
	public Color popColorRGB( )
	{
		// Reads three fields the same way and always uses an alpha of 1.
		float r = Mathf.Clamp( popFloat() / 255, 0, 1 );
		float g = Mathf.Clamp( popFloat() / 255, 0, 1 );
		float b = Mathf.Clamp( popFloat() / 255, 0, 1 );
		
		return new Color( r, g, b, 1 );
	}
}
